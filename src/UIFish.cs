/*
 * Spawns swimming, clickable fish at random child points of this object, one per five seconds of
 * update() calls and at most five alive at once. Pressing a fish while the session views its own
 * user frees its slot, stops its swim, plays its click animation, destroys it after one full play
 * and grants one experience point.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Spine;

/// <summary>
/// 顽皮的鱼，点击它会游来游去
/// </summary>
public class UIFish : MonoBehaviour {

	public static UIFish instance = null;
	/// <summary>
	/// 鱼gameobject
	/// </summary>
	public GameObject __go_fish;
	/// <summary>
	/// 鱼出现的点
	/// </summary>
	private Transform[] trans;
	/// <summary>
	/// 计时器
	/// </summary>
	private float updateDelay = 0;
	/// <summary>
	/// 鱼列表
	/// </summary>
	private List<GameObject> fish = new List<GameObject>();
	/// <summary>
	/// 鱼数量
	/// </summary>
	private float total = 5f;
	
	void Awake(){
		instance = this;
		// This is cached before any spawn, so parented fish never become spawn points; index 0 is
		// this object's own transform and is skipped by Random.Range starting at 1.
		trans = transform.GetComponentsInChildren<Transform>();
	}
	
	/**
	 * 更新UI数据 
	 */ 
	public void update() {
		// The timer grows by Time.deltaTime per call; at the cap it still resets, so the next try
		// is five seconds away.
		if( updateDelay > 5f )
		{
			updateDelay = 0;
			// 超过数量
			if( fish.Count >= total ){
				return;
			}
			// 随机产生鱼位置
			int ran = Random.Range( 1, trans.Length );
			Vector3 _v3 = new Vector3( trans[ran].localPosition.x, trans[ran].localPosition.y, 0 );
			// 克隆一条鱼
			GameObject go = (GameObject)Object.Instantiate( __go_fish );
			go.SetActive( true );
			go.transform.SetParent( transform );
			go.transform.localScale = new Vector3( 100, 100, 100 );
			go.transform.localPosition = _v3;

			// localPosition is set to the spawn point first, because setData chooses the first
			// facing by comparing against it.
			go.GetComponent<UIFishItem>().setData( _v3 );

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
			fish.Add( go );
		}
		updateDelay += Time.deltaTime;
	}

	/// <summary>
	/// 播放动画
	/// </summary>
	/// <param name="go">GameObject.</param>
	private void playClick( GameObject go ){
		
		// 如果是别人家的鱼，就没权限
		if( Const.Session.userId != Const.Session.viewId ){
			return;
		}

		// Removing it at the press lets update() spawn a replacement while the animation plays.
		fish.Remove( go );
		
		// 鱼动画
		BoxCollider2D bc = go.GetComponent<BoxCollider2D>();
		if( bc != null )
		{
			var dc = bc.gameObject.AddComponent<UIDragCamera>();
			dc.draggableCamera = Build.instance.__go_camera.GetComponent<UIDraggableCamera>();
			// The empty handler stops further presses from rerunning playClick and granting
			// experience again.
			UIEventListener.Get( bc.gameObject ).onPress = delegate(GameObject gos, bool state) {
				// 不做
			};
		}
		
		//音效
		Sound.instance.Play( "ButtonOn" );
		
		// 播放点击动画
		go.GetComponent<SkeletonAnimation>().AnimationName = "yutiao";
		go.GetComponent<SkeletonAnimation>().Reset();
		// Killing its tweens stops the swim path, so the fish stays in place for the click
		// animation.
		go.transform.DOKill();

		go.GetComponent<SkeletonAnimation>().state.Complete +=

			delegate(Spine.AnimationState state, int trackIndex, int loopCount) {
				// The fish is destroyed once Spine reports at least one completed play of the
				// click animation.
				if( loopCount >= 1 ) {
					Destroy( go );
				}
			};

		// 获得经验
		var x = (Build.instance.__go_camera.transform.localPosition.x - go.transform.localPosition.x) * -1;
		// x and y are the fish's offset from the camera; for example, camera y 0 and fish y 80
		// give y = 80.
		var y = (Build.instance.__go_camera.transform.localPosition.y - go.transform.localPosition.y) * -1;
		UIMain.instance.getExp( new Vector2( x, y ) );
		UserData.instance.addExp( 1 );
	}
}
