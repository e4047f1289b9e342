/*
 * Redeems a code typed by the player. evt_submit rejects blank input, sends the code with op 2016
 * and reads the reply's code field. Result 1 shows the reward, and 2, 3 or 4 each show a tip:
 * already used, expired, or not found.
 */
using dialog;
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using libs.util;

public class GiftCode : UIDialogBase {
    public Text __ipt_code;
    public Button __btn_submit;
    public GameObject __go_loading;

    void Awake() {
        Util.o(__btn_submit).press(evt_submit);
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_GIFTCODE");
    }
    void OnEnable() {
        __go_loading.SetActive(false);
    }
    void evt_submit(GameObject go, string args) {
        Sound.instance.Play("ButtonOn");
        // Trim is used only for this check; the code is sent exactly as typed.
        if (__ipt_code.text.Trim().Equals(String.Empty))
        {
            UIDialog.instance.tips("请输入电子卷");
            return;
        }

        __go_loading.SetActive(true);
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("code", __ipt_code.text);
        Recv.send(2016, Json.encode(dic), res => {
            for (int i = 0; i < res.Length; i++) {
                Parse vo = Json.parse(res[i]);
                if (vo.op.Equals("2016")) {

                    if (int.Parse(vo.msg["code"].ToString()) == 1) {
                        JsonData data = vo.msg["reward"];
                        UIDialog.instance.show("UI_DIALOG_REWARD");
                        Reward.instance.setData(data, true);
                    } else if (int.Parse(vo.msg["code"].ToString()) == 2) {
                        UIDialog.instance.tips("您输入的电子券已使用");
                    } else if (int.Parse(vo.msg["code"].ToString()) == 3) {
                        UIDialog.instance.tips("您输入的电子券已过期");
                    } else if (int.Parse(vo.msg["code"].ToString()) == 4) {
                        UIDialog.instance.tips("您输入的电子券不存在");
                    }
                }
            }
            // The dialog closes after every reply batch, whatever the result. The loading
            // indicator stays on until OnEnable hides it at the next opening.
            UIDialog.instance.hide("UI_DIALOG_GIFTCODE");

        });

    }
}
