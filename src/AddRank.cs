/*
 * Dialog for raising one building's rank: setData stores the building id and shows the price, and
 * submit sends that same id, closing the dialog and reopening Factory for the building only when
 * the server reports success.
 */
using UnityEngine;
using animation;
using entity;
using dialog;

public class AddRank : UIDialogBase{

	public static AddRank instance = null;

	public UnityEngine.UI.Button __btn_submit;
	public UnityEngine.UI.Text	__txt_price;

	private string buildId = null;

	void Awake() {
		instance = this;

		Util.o (__btn_close).press (evt_hide_dialog, "UI_DIALOG_ADD_RANK");
		Util.o (__btn_submit).press (evt_submit);
	}

	public void setData(string _buildId) {
		buildId = _buildId;

		// The price row is 800 plus the building's args1 plus one, so args1 3 looks up row 804.
		__txt_price.text = Conf.roleprice (800 + UserData.instance.BUILD [buildId].args1 + 1).money.ToString ();
	}

	public void evt_submit(GameObject go, string args) {
		UserData.instance.addRank (buildId, delegate(bool status) {
			if(status){
				UIDialog.instance.hide("UI_DIALOG_ADD_RANK");
				Factory.instance.show(buildId);
			}
		});
	}

}
