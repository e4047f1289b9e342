/*
 * Edits the player's signature. setData fills the input field. Submit rejects blank text or text
 * for which isBadWork returns true, then sends the rest under op 2002.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SetSign : UIDialogBase {
	public static SetSign instance = null;
	public InputField __txt_sign;
	public Button __btn_submit;

	void Awake () {
		instance = this;
		Util.o (__btn_close).press(evt_hide_dialog , "UI_DIALOG_SET_SIGN");
		Util.o (__btn_submit).press (evt_submit);
	}

	public void setData(string sign) {
		__txt_sign.text = sign;
	}
	
	private void evt_submit(GameObject go , string args) {
		Sound.instance.Play ("ButtonOn");
		if (__txt_sign.text.Trim().Equals (string.Empty)) {
			UIDialog.instance.tips ("您输入的内容不能为空。");
			return ;
		}
		
		if (common.Atlas.isBadWork(__txt_sign.text)) {
			return ;
		}

		Dictionary<string, string> dic = new Dictionary<string, string> ();
		dic.Add ("sign", __txt_sign.text);

		Recv.send (2002 , libs.util.Json.encode (dic) , res => {
			for (int i = 0; i < res.Length; i++) {
				Parse p = libs.util.Json.parse (res [i]);
				// No result code is checked. Every response entry with op 2002 stores the current
				// input text, hides the dialog and refreshes the status bar.
				if (p.op.Equals ("2002")) {
					UserData.instance.sign = __txt_sign.text;
					UIDialog.instance.hide ("UI_DIALOG_SET_SIGN");
					UIStatus.instance.update ();
				}
			}
		});
	}
}
