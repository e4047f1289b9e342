/*
 * Shows the guest book of the user at Const.Session.viewId and posts new messages to it. Each time
 * the dialog is enabled it shows the loading indicator and calls display, which clears the rows,
 * sends request 1004 and lays out one GuestBookItem per entry in a vertical column. Submitting
 * sends request 1006, and its reply re-runs OnEnable to reload the list. Update regularly hides
 * rows that lie further down than the scroll area's height. The static instance lets rows rebuild
 * the list after a delete.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using libs.util;
using UnityEngine.UI;

public class GuestBook : UIDialogBase
{
    public static GuestBook instance = null;

    public GameObject __go_scroll;
    public GameObject __go_content;
    public GameObject __go_item;
    public GameObject __go_loading;
    public Text __txt_empty;
    public Text __txt_content;
    public Button __btn_submit;
    /// <summary>
    /// The scroll area's RectTransform, cached in Awake; Update measures each row's position in its
    /// local space.
    /// </summary>
    RectTransform rectTransform;
    /// <summary>
    /// Seconds gathered since the last visibility pass; the pass runs once this exceeds 0.1.
    /// </summary>
    float updateDelay = 0;
    /// <summary>
    /// Rows keyed by entry id from the reply; cleared and refilled by display and read by Update.
    /// </summary>
    Dictionary<string, GuestBookItem> elemList = new Dictionary<string, GuestBookItem>();

    void Awake()
    {
        instance = this;
        Util.o(__btn_submit).press(evt_submit);
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_GUESTBOOK");
        
        rectTransform = __go_scroll.GetComponent<RectTransform>();
    }

    void Update()
    {
        if (updateDelay > 0.1f)
        {
            updateDelay = 0;
            foreach (string id in elemList.Keys)
            {
                // A row's distance below the scroll area's origin is the absolute local y. The row
                // stays active while this is less than the area's height: with a height of 400, a
                // row at y = -450 gives 450 - 400 = 50, so it is hidden.
                float height = Mathf.Abs(rectTransform.InverseTransformPoint(elemList[id].transform.position).y);
                bool result = (height - rectTransform.rect.height) < 0;
                if (result != elemList[id].gameObject.activeSelf)
                {
                    elemList[id].gameObject.SetActive(result);
                }
            }
        }
        updateDelay += Time.deltaTime;
    }
    
    void OnEnable()
    {
        __txt_empty.gameObject.SetActive(false);
        __go_content.SetActive(false);
        __go_loading.SetActive(true);
        display();
    }
    
    void evt_submit(GameObject go, string args)
    {
        // Whitespace-only input gets a tip, and text that common.Atlas.isBadWork flags is dropped
        // without one.
        if (__txt_content.text.Trim().Equals(string.Empty))
        {
            UIDialog.instance.tips("您输入的内容不能为空。");
            return;
        }
        
        if (common.Atlas.isBadWork(__txt_content.text))
        {
            return;
        }
        
        Dictionary<string, string> d = new Dictionary<string, string>();
        d.Add("toId", Const.Session.viewId.ToString());
        d.Add("stype", stype);
        d.Add("text", __txt_content.text);
        d.Add("at", at);
        string json = libs.util.Json.encode(d);

        // Each reply string is parsed, and every one whose op is 1006 triggers a full reload
        // through OnEnable.
        Recv.send(1006, json, delegate(string[] res)
        {
            for (int i = 0; i < res.Length; i++)
            {
                Parse data = libs.util.Json.parse(res[i]);
                if (data.op.Equals("1006"))
                {
                    OnEnable();
                }
            }
        });
    }

    /// <summary>
    /// Fixed values: stype and at go with each post, and typeId goes with the list request.
    /// </summary>
    string stype = "1";
    string at = "0";
    int typeId = 3;
    public void display()
    {
        elemList.Clear();
        // Unity's Destroy takes effect at the end of the frame, so child indices stay valid while
        // this loop runs.
        for (int i = 0; i < __go_content.transform.GetChildCount(); i++)
        {
            Destroy(__go_content.transform.GetChild(i).gameObject);
        }

        string json = "{\"typeId\":\""+typeId+"\", \"uid\":\""+Const.Session.viewId+"\"}";
        Recv.send(1004, json, delegate(string[] res)
        {
            for (int i = 0; i < res.Length; i++)
            {
                Parse data = libs.util.Json.parse(res[i]);
                if (data.op.Equals("1004"))
                {
                    if (data.msg.IsObject)
                    {
                        __txt_empty.gameObject.SetActive(false);
                        float height = __go_item.GetComponent<RectTransform>().rect.height;
                        // Content height is row height times entry count: with 120-pixel rows and
                        // 5 entries it is 600, and the rows sit at y = 0, -120, ..., -480.
                        __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, height*data.msg.Count);
                        int index = 0;
                        foreach (string key in data.msg.Inst_Object.Keys)
                        {
                            GameObject go = Instantiate(__go_item);
                            go.SetActive(true);
                            go.name = key;
                            GuestBookItem item = go.GetComponent<GuestBookItem>();
                            item.setData(key, data.msg[key]);
                            go.transform.SetParent(__go_content.transform);
                            go.transform.localPosition = new Vector3(0, index*height*-1, 0);
                            go.transform.localScale = __go_item.transform.localScale;
                            index++;

                            elemList.Add(key, item);
                        }
                    }
                    else
                    {
                        // A msg that is not a JSON object is treated as an empty guest book.
                        __txt_empty.gameObject.SetActive(true);
                    }
                    // Only the first reply whose op is 1004 is used.
                    break;
                }
            }

            // Runs at the end of the callback whatever the replies held, so the loading indicator
            // is hidden even when no 1004 reply came back.
            __go_content.SetActive(true);
            __go_loading.SetActive(false);
        });
    }


}
