/*
 * Profile dialog for another player. setData fills the fields and remembers the user id, which the
 * invite and visit buttons then act on. Inviting sends request 7003 unless that id is already a
 * key in the FRIEND map. Visiting calls Recv.time_save and then moves to that user through
 * Util.Go.
 */
using UnityEngine;
using UnityEngine.UI;
using libs.util;
using LitJson;

public class UserDetail : UIDialogBase
{
    public Button __btn_invite;
    public Button __btn_visit;
    public Text __txt_id;
    public Text __txt_nickname;
    public Text __txt_comp;
    public Text __txt_lv;
    public Text __txt_sign;
    public Image __img_gender;
    public Image __img_vip;
    public Image __img_avatar;

    private int userId;
    public static UserDetail instance = null;
    void Awake()
    {
        instance = this;
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_USER_DETAIL");
        Util.o(__btn_invite).press(evt_handle, "invite");
        Util.o(__btn_visit).press(evt_handle, "visit");
    }

    private void evt_handle(GameObject go,string args)
    {
        if (args.Equals("invite"))
        {
            // FRIEND is keyed by the id as a string, so the int is converted before the lookup.
            if(UserData.instance.FRIEND.ContainsKey(userId.ToString()))
            {
                UIDialog.instance.tips("你们已经是好友啦。");
                return;
            }
            Recv.send(7003, "{\"toId\":\"" + this.userId + "\"}", delegate(string[] res) {
                UIDialog.instance.hide("UI_DIALOG_USER_DETAIL");
                // The friend dialog is refreshed only if an instance of it currently exists.
                if (dialog.Friend.instance != null) {
                    dialog.Friend.instance.refresh();
                }
            });
        }
        else if (args.Equals("visit"))
        {
            Recv.time_save();
            Util.Go(this.userId);
        }
    }

    public void setData(int id,int gender,int avatar,int lv,int vip,int comp,string nickname,string sign)
    {
        // Both button handlers read userId, so setData must run before either button is pressed.
        this.userId = id;
        this.__txt_id.text = id.ToString();
        this.__txt_nickname.text = nickname;
        this.__txt_comp.text = comp.ToString();
        this.__txt_lv.text = lv.ToString();
        this.__txt_sign.text = sign;
        Tools.setVip(this.__img_vip, vip);
        Tools.setGender(this.__img_gender, gender);
        Tools.setAvatar(this.__img_avatar,avatar);
    }
}
