/*
 * Shows the player's mail as a scrolling list, plus a detail view for one chosen mail with its
 * text, attachments and a button to claim them. display asks the server (op 1004) for the list and
 * builds one EMailItem row per key in elemList. A row click comes back through detial, which
 * remembers the id for evt_give (op 1009). Update hides rows that scroll out of view, and leaving
 * the detail view reloads the list.
 */
using dialog;
using DG.Tweening;
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using common;
using libs.util;

public class EMail : UIDialogBase {

    public GameObject __go_scroll;
    public GameObject __go_content;
    public GameObject __go_item;
    public GameObject __go_loading;
    public Text __txt_empty;

    RectTransform rectTransform;
    float updateDelay;

    public GameObject __go_mail_list;
    public GameObject __go_mail_content;
    public GameObject[] __go_items;

    public Button __btn_back;
    public Text __txt_title;
    public Text __txt_content;
    public Button __btn_give;

    int did;
    /// <summary>
    /// Sent as the typeId of the 1004 list request.
    /// </summary>
    int typeId = 2;
    /// <summary>
    /// Rows keyed by mail id; detial looks rows up by the same id that each row passes back on
    /// click.
    /// </summary>
    Dictionary<string, EMailItem> elemList = new Dictionary<string, EMailItem>();

    public static EMail instance = null;
    void Awake() {
        instance = this;
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_EMAIL");
        Util.o(__btn_back).press(evt_hide_content);
        Util.o(__btn_give).press(evt_give);
        rectTransform = __go_scroll.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Every 0.1 s each row is kept active only while its vertical offset from the scroll rect's
    /// pivot is less than the rect's height, so offscreen rows stay inactive.
    /// </summary>
    void Update() {
        if (updateDelay > 0.1f) {
            updateDelay = 0;
            foreach (string key in elemList.Keys) {
                bool visible = Mathf.Abs(rectTransform.InverseTransformPoint(elemList[key].transform.position).y) < rectTransform.rect.height;
                if (visible != elemList[key].gameObject.activeSelf) {
                    elemList[key].gameObject.SetActive(visible);
                }
            }
        }
        updateDelay = updateDelay + Time.deltaTime;
    }

    /// <summary>
    /// Each opening starts from the loading state and reloads the list.
    /// </summary>
    void OnEnable() {
        __txt_empty.gameObject.SetActive(false);
        __go_content.SetActive(false);
        __go_loading.SetActive(true);
        display();
    }

    /// <summary>
    /// Claims the mail last opened in detial. On the 1009 reply the mail dialog closes, its panels
    /// are reset to the list for the next opening, and the reward dialog shows the reply.
    /// </summary>
    void evt_give(GameObject go, String args) {
        Recv.send(1009, "{\"id\":\"" + did + "\"}", res => {
            for (int i = 0; i < res.Length; i++) {
                Parse vo = Json.parse(res[i]);
                if (vo.op.Equals("1009")) {
                    JsonData data = vo.msg;
                    UIDialog.instance.hide("UI_DIALOG_EMAIL");
                    __go_mail_list.SetActive(true);
                    __go_mail_content.SetActive(false);
                    UIDialog.instance.show("UI_DIALOG_REWARD");
                    Reward.instance.setData(data);
                    break;
                }
            }
        });
    }

    public void detial(string id) {
        // did must be set here before evt_give can claim this mail.
        did = int.Parse(id);
        __go_mail_list.SetActive(false);
        __go_mail_content.SetActive(true);
        __txt_title.text = elemList[id].title;
        __txt_content.text = elemList[id].content;
        // The new marker is hidden only on this row; the next display rebuilds rows from the
        // reply's view field.
        elemList[id].__img_new.gameObject.SetActive(false);
        // One slot per attachment key, as in Reward: exp, gold and diamond show their amount; item,
        // role and boat are ids and show 1.
        JsonData attach = elemList[id].attach;
        int num = 0;
        // All slots are hidden first, so a mail with fewer attachments shows no leftovers from the
        // previous one.
        foreach (GameObject go in __go_items) go.SetActive(false);
        if (attach.IsObject) foreach (string key in attach.Keys) {
            int val = int.Parse(attach[key].ToString());
            // Any key other than exp and gold starts with the diamond icon, which item, role and
            // boat then replace with their configured icon.
            string icon = key == "exp" ? "Icon_Exp" : key == "gold" ? "Icon_Gold" : "Icon_Diamonds";
            if (key == "item") icon = Conf.item(val).icon;
            if (key == "role") icon = Conf.role(val).icon;
            if (key == "boat") icon = Conf.boat(val).iconphoto;
            __go_items[num].SetActive(true);
            Atlas.setName(__go_items[num].transform.FindChild("icon").GetComponent<Image>(), icon, 80);
            __go_items[num].transform.FindChild("num").GetComponent<Text>().text = (key == "item" || key == "role" || key == "boat") ? "1" : val.ToString();
            num++;
        }
    }

    /// <summary>
    /// Going back reloads the list from the server rather than reusing elemList.
    /// </summary>
    void evt_hide_content(GameObject go, String args) {
        __go_mail_list.SetActive(true);
        __go_mail_content.SetActive(false);
        display();
    }

    /// <summary>
    /// Old rows are destroyed and elemList emptied before the request, and again by each reply, so
    /// a late or second reply never lands on stale rows. A non-object reply shows the empty label.
    /// </summary>
    void display() {
        // Destroy takes effect at the end of the frame, so childCount stays fixed during this
        // loop.
        for (int i = 0; i < __go_content.transform.childCount; i++) {
            Destroy(__go_content.transform.GetChild(i).gameObject);
        }
        elemList.Clear();


        Recv.send(1004, "{\"typeId\":\"" + typeId + "\"}", res => {
            for (int i = 0; i < res.Length; i++) {
                Parse vo = Json.parse(res[i]);
                if (vo.op.Equals("1004")) {
                    JsonData data = vo.msg;
                    foreach (EMailItem old in elemList.Values) Destroy(old.gameObject);
                    elemList.Clear();
                    if (data.IsObject) {
                        __txt_empty.gameObject.SetActive(false);
                        float height = __go_item.GetComponent<RectTransform>().rect.height;
                        // Rows stack top to bottom one row height apart: 3 mails make the content
                        // 3 heights tall, with rows at y 0, -height and -2 × height.
                        __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, height * data.Count);
                        int index = 0;
                        foreach (string key in data.Keys) {
                            GameObject go = Instantiate(__go_item);
                            go.SetActive(true);
                            go.name = key;

                            EMailItem item = go.GetComponent<EMailItem>();
                            item.setData(key, data[key]);

                            go.transform.SetParent(__go_content.transform);
                            go.transform.localPosition = new Vector3(0, index * height * -1, 0);
                            go.transform.localScale = __go_item.transform.localScale;
                            index++;

                            elemList.Add(key, item);
                        }


                    } else {
                        __txt_empty.gameObject.SetActive(true);
                    }
                    break;
                }
            }
            // Runs after every reply batch, whether or not a 1004 reply was in it.
            __go_content.SetActive(true);
            __go_loading.SetActive(false);
        });

    }

}
