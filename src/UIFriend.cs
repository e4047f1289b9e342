/*
 * Rebuilds a horizontal strip of friend cards on Awake, one per entry of UserData.instance.FRIEND,
 * each card placed one item width to the right of the last.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;

public class UIFriend : MonoBehaviour {

	public GameObject __go_scroll;						// 滚动容器父节点
	public GameObject __go_content;						// 滚动容器
	public GameObject __go_item;						// item容器

	void Awake(){
		display ();
	}

	/// <summary>
	/// 显示好友列表
	/// </summary>
	public void display(){

		for (int i=0; i<__go_content.transform.childCount; i++) {
			// Destroy is deferred to frame end, so childCount stays fixed while this loop runs.
			Destroy( __go_content.transform.GetChild(i).gameObject );
		}

		Debug.Log( "data.Count: " + UserData.instance.FRIEND.Count );
		var width = __go_item.GetComponent<RectTransform>().rect.width;
		// Content width is item width times friend count; for example, 3 friends of width 200 give
		// 600.
		__go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(width * UserData.instance.FRIEND.Count, 0);

		int counter = 0;
		foreach(string key in UserData.instance.FRIEND.Keys) {

			GameObject go = (GameObject)Instantiate( __go_item );
			go.SetActive( true );

			go.name = key;

			UIFriendItem fu = go.GetComponent<UIFriendItem>();

			// The key is written back as userId because UIFriendItem.setData parses that field;
			// mode 1 makes a click call Util.Go.
			UserData.instance.FRIEND[ key ]["userId"] = key;
			
			fu.setData( UserData.instance.FRIEND[ key ], 1 );

			go.transform.SetParent( __go_content.transform );
			go.transform.localPosition = new Vector3(width * counter, 0, 0);
			go.transform.localScale = __go_item.transform.localScale;
			
			counter ++;
		}
	}

}
