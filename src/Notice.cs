/*
 * Notice dialog that, on Awake, requests content through Recv with code 9904 and shows the
 * response text.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class Notice : UIDialogBase
{

    public Text __txt_content;
    void Awake()
    {
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_NOTICE");
        loadContent();
    }
    void loadContent()
    {
        Recv.get(9904, "{\"apiId\":\"4\"}", (res) =>
        {
            __txt_content.text = res.ToString();
        });
    }
}
