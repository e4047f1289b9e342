using UnityEngine;

public partial class Setting {

	void OnEnable () {
		images ();
	}

	/// <summary>
	/// music/sound 开关，logout 退出到登录界面；bind 按钮一直隐藏，不做处理
	/// </summary>
	void evt_handle (GameObject go, string args) {
		Sound.instance.Play ("ButtonOn");
		if (args.Equals ("music")) {
			Sound.instance.setMusic (!Sound.instance.music);
		} else if (args.Equals ("sound")) {
			Sound.instance.setSound (!Sound.instance.sound);
		} else if (args.Equals ("logout")) {
			// The state is saved, the saved account forgotten, and the Login scene loaded.
			Recv.time_save ();
			Util.delCookie ();
			logoutCallback (null);
		}
		images ();
	}

	void images () {
		__img_music_on.gameObject.SetActive (Sound.instance.music);
		__img_music_off.gameObject.SetActive (!Sound.instance.music);
		__img_sound_on.gameObject.SetActive (Sound.instance.sound);
		__img_sound_off.gameObject.SetActive (!Sound.instance.sound);
	}
}
