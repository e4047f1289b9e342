/*
 * First-time profile form. The two gender buttons pick "1" or "2", tweening the chosen button to
 * full size and the other to 0.6. Submit sends the nickname and gender under op 2007. A blank or
 * whitespace-only name shows a tip, and a name for which isBadWork returns true stops without
 * sending.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class SetNickname : MonoBehaviour {
	public Text __txt_nickname;
	public Button __btn_submit;
	public Button __btn_gender1;
	public Button __btn_gender2;

	private string gender = "1";
	void Awake () {
		Util.o (__btn_submit).press (evt_submit);

		Util.o (__btn_gender1).press (evt_select_gender , "1");
		Util.o (__btn_gender2).press (evt_select_gender , "2");
	}

	private void evt_select_gender (GameObject go , string args){
		if (args.Equals ("1")) {
			gender = "1";
			__btn_gender1.GetComponent<RectTransform>().DOScale(new Vector3(1f,1f,1f) , 0.5f).SetEase(Ease.OutElastic);
			__btn_gender2.GetComponent<RectTransform>().DOScale(new Vector3(0.6f,0.6f,0.6f) , 0.5f).SetEase(Ease.OutElastic);
		} else {
			gender = "2";
			__btn_gender2.GetComponent<RectTransform>().DOScale(new Vector3(1f,1f,1f) , 0.5f).SetEase(Ease.OutElastic);
			__btn_gender1.GetComponent<RectTransform>().DOScale(new Vector3(0.6f,0.6f,0.6f) , 0.5f).SetEase(Ease.OutElastic);
		}
	}

	private void evt_submit(GameObject go , string args) {
		if (__txt_nickname.text.Trim().Equals (string.Empty)) {
			UIDialog.instance.tips ("需要输入一个响亮的昵称哟！");
			return ;
		}

		if (common.Atlas.isBadWork (__txt_nickname.text)) {
			return ;
		}

		Dictionary<string, string> dic = new Dictionary<string, string> ();
		dic.Add ("nickname", __txt_nickname.text);
		dic.Add ("gender", gender);

		Recv.send (2007, libs.util.Json.encode (dic), res => {
			// Responses are scanned for op 2007 carrying a code, and the first such response ends
			// the loop. Code 1 stores the profile, closes the dialog and sets overEnter; any other
			// code reports the name as taken.
			for (int i = 0; i < res.Length; i++) {
				Parse parse = libs.util.Json.parse (res [i]);
				if (parse.op.Equals ("2007")) {
					if (parse.msg.Inst_Object.ContainsKey("code")) {
						if (int.Parse(parse.msg["code"].ToString()) == 1) {
							// The nickname is read from the text field when the reply arrives, not
							// when the request was sent.
							UserData.instance.nickname = __txt_nickname.text;
							UserData.instance.gender = int.Parse(gender);
							UserData.instance.firstLogin = Util.dt2time();
							UIStatus.instance.update();
							UIDialog.instance.hide ("UI_DIALOG_SET_NICKNAME");			
							Build.instance.overEnter = true;
						} else {
							UIDialog.instance.tips ("这个响亮的昵称已经被别人使用啦！");
						}
						break;
					}
				}
			}
		});
	}
}
