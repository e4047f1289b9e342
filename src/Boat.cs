/*
 * Boat list dialog. On enable it asks the server for the list with message 9001, refills
 * UserData.BOAT and the three counters, and display rebuilds one BoatItem per boat in a horizontal
 * row. Update hides items that have scrolled more than one viewport width away, about ten times a
 * second. select sends 9002 for the chosen boat and refreshes each item's look. The two buy
 * buttons appear only when the viewed user is the session user, and each opens the tips dialog
 * with a type and a price.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using common;

public class Boat : UIDialogBase{

	/// <summary>
	/// Kept as a string because it goes straight into a Text and is parsed back to int for the tips
	/// dialog.
	/// </summary>
	public const string BOAT_COUNT_PRICE = "10";

	public GameObject __go_scroll;
	public GameObject __go_content;
	public GameObject __go_item;
	public GameObject __go_loading;
	public Text 	  __txt_count;
	public Button	  __btn_count;
	public Text 	  __txt_count_price;
	public Text 	  __txt_num;
	public Button     __btn_num;
	public Text     __txt_num_price;
	public Text     __txt_empty;

	public static Boat instance = null;

	private RectTransform rectTransform;
	private float updateDelay;
	/// <summary>
	/// Holds one BoatItem for each BOAT key; display clears and refills it, and Update and select
	/// look items up by those same keys.
	/// </summary>
	private Dictionary<int, BoatItem> elemList = new Dictionary<int, BoatItem>();

	void Awake() {
		instance = this;

		Util.o (__btn_close).press (evt_hide_window, "UI_DIALOG_BOAT"); //关闭当前窗口
		Util.o (__btn_count).press (evt_add_count); //增加船只容量
		Util.o (__btn_num).press (evt_add_num); //增加船舶数量
		rectTransform = __go_scroll.GetComponent<RectTransform> ();
	}

	void evt_hide_window(GameObject go, string args) {
		__go_content.SetActive (false);
		evt_hide_dialog (go, args);
	}

	void OnEnable () {
		__txt_empty.gameObject.SetActive (false);
		__go_content.SetActive (true);
		getList ();
		if (Const.Session.userId == Const.Session.viewId) {
			__btn_num.gameObject.SetActive (true);
			__btn_count.gameObject.SetActive (true);
		} else {
			__btn_num.gameObject.SetActive (false);
			__btn_count.gameObject.SetActive (false);
		}
	}

	public void update () {
		__txt_count.text = UserData.instance.BOAT_COUNT.ToString ();
		__txt_count_price.text = BOAT_COUNT_PRICE;
		__txt_num.text = UserData.instance.BOAT.Count + "/" + UserData.instance.BOAT_TOTAL;
		// The ship price grows by five per extension already bought: extend 0 gives 5, and extend
		// 2 gives 15.
		__txt_num_price.text = ((UserData.instance.BOAT_EXTEND + 1) * 5).ToString();
	}

	void evt_add_count (GameObject go, string args) {
		Sound.instance.Play ("ButtonOn");
		UIDialog.instance.show ("UI_DIALOG_TIPS");
		dialog.Tips.instance.setData (1, int.Parse (BOAT_COUNT_PRICE));
	}//购买船位

	void evt_add_num (GameObject go, string args) {
		Sound.instance.Play ("ButtonOn");
		UIDialog.instance.show ("UI_DIALOG_TIPS");
		// The price is parsed back from the label that update wrote, so update must have run
		// before this button is pressed.
		dialog.Tips.instance.setData (2, int.Parse (__txt_num_price.text));
	}//购买船只

	void Update () {
		if (updateDelay > 0.1f) {
			updateDelay = 0;
			foreach (int key in elemList.Keys) {
				// An item counts as visible while its x in the scroll rect's local space lies
				// within one viewport width of the origin on either side.
				bool isActive = Mathf.Abs(rectTransform.InverseTransformPoint(elemList [key].transform.position).x) < rectTransform.rect.width;
				if(isActive != elemList[key].gameObject.activeSelf){ 
					elemList [key].gameObject.SetActive (isActive);
				}
			}
		}
		updateDelay += Time.deltaTime;
	}

	public void select (int id) {
		UIBoat.instance.setBoat(id);
		Recv.send (9002, "{\"id\":\"" + id + "\"}", null);

		// Every key in BOAT must also be in elemList, or the dictionary lookup throws.
		foreach(int key in UserData.instance.BOAT.Keys) {
			if(int.Parse(UserData.instance.BOAT[key]["display"].ToString()) == 1) {
				elemList[key].doDisplay();
			}else{
				elemList[key].unDisplay();
			}
		}
	}//主船

	void getList () {
		__go_loading.SetActive (true);
		Recv.send (9001, "{}", delegate(string[] res) {
			for (int i = 0; i < res.Length; i++) {
				Parse json = libs.util.Json.parse(res [i]);
				// Only the first reply whose op is 9001 is used; BOAT is cleared first, and a
				// missing or non-object list leaves it empty.
				if (json.op.Equals ("9001")) {
					LitJson.JsonData list = json.msg;
					UserData.instance.BOAT.Clear ();
					if (list.Inst_Object.ContainsKey ("list") && list ["list"].IsObject) {
						foreach (string key in list ["list"].Inst_Object.Keys) {
							UserData.instance.BOAT.Add (int.Parse (key), list ["list"] [key]);
						}
					}
					UserData.instance.BOAT_TOTAL = int.Parse (list ["total"].ToString ());
					UserData.instance.BOAT_EXTEND = int.Parse (list ["extend"].ToString ());
					UserData.instance.BOAT_COUNT = int.Parse (list ["count"].ToString ());
					display ();
					break;
				}
			}
		});
	}

	public void display () {
		update ();
		
		// Destroy takes effect at the end of the frame, so childCount stays fixed and indexing by
		// i reaches every old child.
		elemList.Clear ();
		
		for (int i = 0; i < __go_content.transform.childCount; i++) {
			Destroy (__go_content.transform.GetChild (i).gameObject);
		}
		Debug.Log ("data.Count: " + UserData.instance.BOAT.Count);
		float width = __go_item.GetComponent<RectTransform> ().rect.width;
		// Content width is item width times boat count: 3 boats of width 200 give 600, and each
		// item is placed at width times its index.
		__go_content.GetComponent<RectTransform> ().sizeDelta = new Vector2 (width * UserData.instance.BOAT.Count, 0f);
		int index = 0;
		foreach (int key in UserData.instance.BOAT.Keys) {
			GameObject obj = GameObject.Instantiate (__go_item) as GameObject;
			obj.name = key.ToString ();
			BoatItem comp = obj.GetComponent<BoatItem> ();

			comp.setData (key);
			if(int.Parse(UserData.instance.BOAT[key]["display"].ToString()) > 0){
				comp.doDisplay();
			}else{
				comp.unDisplay();
			}
			
			obj.transform.SetParent (__go_content.transform);
			obj.transform.localPosition = new Vector3 (width * index, 0f, 0f);
			obj.transform.localScale = __go_item.transform.localScale;
			
			index++;
			elemList.Add (key, comp);
		}
		if (index > 0) {
			__txt_empty.gameObject.SetActive (false);
		} else {
			__txt_empty.gameObject.SetActive (true);
		}
		__go_loading.SetActive (false);
		__go_content.SetActive (true);
	}
}
