/*
 * Close-button handler that plays the button-off sound, then hides the dialog named by args unless
 * the step is 101103 or 103801.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIDialogBase : MonoBehaviour {

	public Button __btn_close;

	/// <summary>
	/// 点击关闭
	/// </summary>
	public void evt_hide_dialog( GameObject go, string args ){
		Sound.instance.Play( "ButtonOff" );
		if( UserData.instance.step == 101103 || UserData.instance.step == 103801 ) return;

		UIDialog.instance.hide( args );
	}



}
