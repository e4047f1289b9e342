/*
 * Dialog for one berth entry. setData reads the boat ids, owner and start time from UserData.BERTH
 * and fills in the name and icon, then update shows per-second gold and exp rates, the time
 * elapsed and the time left. When the viewed user is the session user, an expel button appears.
 * When the boat belongs to the session user, a take-back button appears instead. Both buttons
 * forward to UIBoat.
 */
using UnityEngine;
using UnityEngine.UI;
using animation;
using entity;
using LitJson;

public class BoatBerth : UIDialogBase{

	public static BoatBerth intsance = null;

	public Image	__img_icon;
	public Text		__txt_gold;
	public Text		__txt_exp;
	public Text		__txt_name;
	public Text		__txt_btime;
	public Text		__txt_stime;
	public Button	__btn_expel;
	public Button	__btn_takeback;

	private string id = null;
	private int boatId = 0;
	private int boatSid = 0;
	private int stime = 0;
	private int userId = 0;

	void Awake() {
		intsance = this;

		Util.o (__btn_close).press (evt_hide_dialog, "UI_DIALOG_BOAT_BERTH");
		Util.o (__btn_expel).press (evt_expel);
		Util.o (__btn_takeback).press (evt_takeback);
	}

	public void update() {
		BoatVo boat = Conf.boat (boatSid);

		// Each rate is the total divided by the cycle length and floored: gold 7200 over cdtime
		// 3600 shows 2.
		__txt_gold.text = Mathf.FloorToInt ((float)boat.gold / (float)boat.cdtime).ToString ();
		__txt_exp.text = Mathf.FloorToInt ((float)boat.exp / (float)boat.cdtime).ToString ();
		__txt_btime.text = Util.sec2cd (Util.dt2time() - stime);
		// Time left is cdtime minus the elapsed seconds; sec2cd shows 00:00:00 once this reaches
		// zero or goes below it.
		__txt_stime.text = Util.sec2cd (boat.cdtime - (Util.dt2time() - stime));
	}

	public void setData(string _id) {
		id = _id;
		JsonData item = UserData.instance.BERTH [id];
		boatId = int.Parse (item ["boatId"].ToString ());
		boatSid = int.Parse (item ["boatSid"].ToString ());
		userId = int.Parse (item ["userId"].ToString ());
		BoatVo boat = Conf.boat (boatSid);

		__txt_name.text = boat.name;
		stime = int.Parse (item ["stime"].ToString ());
		common.Atlas.setName (__img_icon, boat.iconphoto, 120f);

		// Both buttons are hidden first, so at most one of them is shown, and neither is shown for
		// a third user's boat in another user's view.
		__btn_expel.gameObject.SetActive (false);
		__btn_takeback.gameObject.SetActive (false);
		update ();
		if (Const.Session.userId == Const.Session.viewId) {
			__btn_expel.gameObject.SetActive (true);
		} else if (int.Parse (item ["userId"].ToString ()) == Const.Session.userId) {
			__btn_takeback.gameObject.SetActive (true);
		}
	}

	void evt_expel(GameObject go, string args) {
		UIBoat.instance.expel (userId, boatId);
	}

	void evt_takeback(GameObject go, string args) {
		UIBoat.instance.leave (boatId);
	}
}
