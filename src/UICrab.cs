/*
 * Spawns clickable crabs at random child points of this object, one per five seconds of update()
 * calls and at most three alive at once. Pressing a crab while the session views its own user
 * frees its slot, animates it away, destroys it and grants one experience point.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// 顽皮的螃蟹，点击它会爬来爬去
/// </summary>
public class UICrab : MonoBehaviour {

	public static UICrab instance = null;

	/// <summary>
	/// 螃蟹gameobject
	/// </summary>
	public GameObject __go_crab;
	/// <summary>
	/// 螃蟹出现的点
	/// </summary>
	private Transform[] trans;
	/// <summary>
	/// 计时器
	/// </summary>
	private float updateDelay = 0;
	/// <summary>
	/// 螃蟹列表
	/// </summary>
	private List<GameObject> crab = new List<GameObject>();
	/// <summary>
	/// 螃蟹数量
	/// </summary>
	private float total = 3f;

	void Awake(){
		instance = this;
		// This is cached once here, so crabs later parented to this object never become spawn
		// points; element 0 is this object's own transform.
		trans = transform.GetComponentsInChildren<Transform>();
	}

	/**
	 * 更新UI数据 
	 */ 
	public void update()
	{
		// The timer grows only by Time.deltaTime per call, so spawning is paced by update() calls;
		// at the cap the timer still resets, so the next try is five seconds away.
		if( updateDelay > 5f )
		{
			updateDelay = 0;
			// 超过数量
			if( crab.Count >= total ){
				return;
			}
			// 随机产生螃蟹位置
			int ran = Random.Range( 1, trans.Length );
			// Random.Range on ints excludes its upper bound and starts at 1, so any child point
			// can be picked but never the root.
			Vector3 _v3 = new Vector3( trans[ran].localPosition.x, trans[ran].localPosition.y, 0 );
			// 克隆一个螃蟹
			GameObject go = (GameObject)Object.Instantiate( __go_crab );
			go.SetActive( true );
			go.transform.SetParent( transform );
			go.transform.localScale = new Vector3( 100, 100, 100 );
			go.transform.localPosition = _v3;
			BoxCollider2D bc = go.GetComponent<BoxCollider2D>();
			if( bc != null )
			{
				var dc = bc.gameObject.AddComponent<UIDragCamera>();
				dc.draggableCamera = Build.instance.__go_camera.GetComponent<UIDraggableCamera>();
				UIEventListener.Get( bc.gameObject ).onPress = delegate(GameObject gos, bool state) {
					if( state ) {
						playClick( go );
					}
				};
				
			}
			crab.Add( go );
		}
		updateDelay += Time.deltaTime;
	}

	/// <summary>
	/// 播放动画
	/// </summary>
	/// <param name="go">GameObject.</param>
	private void playClick( GameObject go ){

		// 如果是别人家的螃蟹，就没权限
		if( Const.Session.userId != Const.Session.viewId ){
			return;
		}

		// Removing it from the list at the press, not at Destroy, lets update() spawn a
		// replacement during the fly-away.
		crab.Remove( go );
		
		// 螃蟹动画
		BoxCollider2D bc = go.GetComponent<BoxCollider2D>();
		if( bc != null )
		{
			var dc = bc.gameObject.AddComponent<UIDragCamera>();
			dc.draggableCamera = Build.instance.__go_camera.GetComponent<UIDraggableCamera>();
			// The empty handler stops a second press from rerunning playClick and granting
			// experience twice.
			UIEventListener.Get( bc.gameObject ).onPress = delegate(GameObject gos, bool state) {
				// 不做
			};
		}

		//音效
		Sound.instance.Play( "ButtonOn" );

		// 螃蟹向上飘移
		go.transform.DOLocalMoveY( go.transform.localPosition.y + 50, 0.5f, false );
		int r = Random.Range ( -50, 50 );
		// 螃蟹向左右飘移
		go.transform.DOLocalMoveX( go.transform.localPosition.x + r, 0.5f, false );
		r = Random.Range ( -120, 120 );
		// 螃蟹转圈圈
		go.transform.DORotate( new Vector3(0, 0, r), 0.6f ).OnComplete(() => {
			// The 0.6 s rotation outlasts both 0.5 s moves, so destroying on its completion waits
			// for all three tweens.
			Destroy( go );
		});

		// 获得经验
		var x = (Build.instance.__go_camera.transform.localPosition.x - go.transform.localPosition.x) * -1;
		var y = (Build.instance.__go_camera.transform.localPosition.y - go.transform.localPosition.y) * -1;
		UIMain.instance.getExp( new Vector2( x, y ) );
		UserData.instance.addExp( 1 );
	}
}
