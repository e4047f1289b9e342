/*
 * Dialog that trades points for gold. Each of the four buttons carries a point amount as a string.
 * evt_change spends that many points through AD and, only if the spend succeeds, adds the matching
 * gold and refreshes the status bar. Points are queried each time the dialog is enabled, and
 * changePoint writes whatever string it is given into the label.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Point : UIDialogBase {
	public static Point instance = null;
	public Button __btn_open_ad_list;
	public Button __btn_change1;
	public Button __btn_change2;
	public Button __btn_change3;
	public Button __btn_change4;
	public Text   __txt_point;

	void Start () {
		instance = this;

		__txt_point.text = string.Empty;

		Util.o(__btn_change1).press(evt_change , "200");
		Util.o(__btn_change2).press(evt_change , "500");
		Util.o(__btn_change3).press(evt_change , "1000");
		Util.o(__btn_change4).press(evt_change , "2000");
		Util.o(__btn_open_ad_list).press(evt_open_ad_list);
		Util.o(__btn_close).press (evt_hide_dialog , "UI_DIALOG_POINT");
	}

	void OnEnable () {
		AD.instance.QueryPoints ();
	}

	public void changePoint (string point) {
		__txt_point.text = point;
	}

	private void evt_change(GameObject go , string args) {
		// Every button pays 50 gold per point, so 500 points give 25000 gold.
		if (AD.instance.SpendPoints (int.Parse (args))) {
			if (args == "200") {
				UserData.instance.addGold (10000);
			} else if (args == "500") {
				UserData.instance.addGold (25000);
			} else if (args == "1000") {
				UserData.instance.addGold (50000);
			} else if (args == "2000") {
				UserData.instance.addGold (100000);
			}
			UIStatus.instance.update ();
		}
	}

	private void evt_open_ad_list(GameObject go , string args) {
		AD.instance.ShowOffers ();
	}

}
