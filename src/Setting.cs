/*
 * Settings dialog that routes the music, sound, logout and bind presses to evt_handle with a key
 * string; the bind button starts hidden. logoutCallback zeroes both session ids and passes "Login"
 * to Util.Go.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public partial class Setting : UIDialogBase {
	public Button __btn_music;
	public Button __btn_sound;
	public Button __btn_logout;
	public Button __btn_bind;
	public Image __img_sound_off;
	public Image __img_sound_on;
	public Image __img_music_off;
	public Image __img_music_on;

	void Awake () {
		Util.o (__btn_close).press(evt_hide_dialog , "UI_DIALOG_SETTING");
		Util.o (__btn_music).press (evt_handle , "music");
		Util.o (__btn_sound).press (evt_handle , "sound");
		Util.o (__btn_logout).press (evt_handle , "logout");
		Util.o (__btn_bind).press (evt_handle , "bind");
		__btn_bind.gameObject.SetActive (false);
	}

	private static void logoutCallback (string[] res) {
		Const.Session.userId = 0;
		Const.Session.viewId = 0;
		Util.Go ("Login");
	}
}
