/*
 * A confirm dialog for leaving: its submit button saves the time through Recv, then asks the SDK
 * to exit.
 */
using UnityEngine;
using UnityEngine.UI;
using libs;

public class Logout : UIDialogBase
{
	public Button __btn_submit;

	void Awake()
	{
		Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_LOGOUT");
		Util.o(__btn_submit).press(evt_exit);
    }

    void evt_exit(GameObject go, string args)
    {
		Recv.time_save();
		// With no SDK instance, only the save runs.
		if (SDK.instance != null)
		{
			SDK.instance.Exit();
		}
    }
}
