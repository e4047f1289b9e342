using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using libs.util;

/// <summary>
/// Account login panel of the Login scene, and the handling of every login reply (1001 new
/// account, 1002 login, 1014 SDK login): on success the session is set, the account is kept in
/// the cookie and the player's farm is entered.
/// </summary>
public class Login : MonoBehaviour {
	public InputField __txt_passport;
	public InputField __txt_password;
	public Button __btn_submit;
	public Button __btn_back;

	public static Login instance = null;
	private bool loging = false;

	void Awake () {
		instance = this;
		Util.o (__btn_submit).press (evt_submit);
		Util.o (__btn_back).press (evt_back);
		// Hidden until Enter's login button shows it.
		gameObject.SetActive (false);
	}

	public void show () {
		gameObject.SetActive (true);
	}

	private void evt_back (GameObject go, string args) {
		Sound.instance.Play ("ButtonOff");
		gameObject.SetActive (false);
		Enter.instance.show ();
	}

	private void evt_submit (GameObject go, string args) {
		Sound.instance.Play ("ButtonOn");
		string passport = __txt_passport.text.Trim ();
		string password = __txt_password.text.Trim ();
		if (passport.Equals (string.Empty) || password.Equals (string.Empty)) {
			Enter.instance.tips (Lang.TIPS.INPUT_EMPTY);
			return;
		}
		// One request at a time; the reply clears the flag.
		if (loging) {
			return;
		}
		loging = true;
		Dictionary<string, string> dic = new Dictionary<string, string> ();
		dic.Add ("passport", passport);
		dic.Add ("password", password);
		Recv.send (1002, Json.encode (dic), res => {
			loging = false;
			login (passport, password, res);
		});
	}

	/// <summary>
	/// The login piece's msg holds userId on success; otherwise a string msg is the reason shown.
	/// </summary>
	public void login (string passport, string password, string[] res) {
		for (int i = 0; i < res.Length; i++) {
			Parse parse = Json.parse (res [i]);
			if (parse.op.Equals ("1001") || parse.op.Equals ("1002") || parse.op.Equals ("1014")) {
				if (parse.msg.IsObject && parse.msg.Inst_Object.ContainsKey ("userId")) {
					Const.Session.userId = int.Parse (parse.msg ["userId"].ToString ());
					Const.Session.viewId = Const.Session.userId;
					Util.setCookie (new string[] { passport, password });
					Enter.instance.__txt_result.text = Lang.SYS.LOAD_DATA;
					Util.Go (Const.Session.userId);
				} else {
					Enter.instance.tips (parse.msg.IsString ? parse.msg.ToString () : Lang.SYS.NETWORK_ERR);
				}
				return;
			}
		}
		Enter.instance.tips (Lang.SYS.NETWORK_ERR);
	}
}
