/*
 * Holds one mail row. setData copies a mail's title, text, attachments and time from the list
 * reply, and shows the new marker when view is 0 or less. A click passes the row's id to
 * EMail.detial, and pressing shrinks the content to 95% over 0.3 s until release.
 */
using dialog;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EMailItem : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {
    public Image __img_new;
    public Text __txt_name;
    public Image __img_icon;
    public Text __txt_time;
    string id;
    public RectTransform __rect_content;

    public string title;
    public string content;
    public JsonData attach;

    public void setData(string _id, JsonData data) {
        id = _id;
        if (int.Parse(data["view"].ToString()) > 0) {
            __img_new.gameObject.SetActive(false);
        } else {
            __img_new.gameObject.SetActive(true);
        }
        title = data["title"].ToString();
        content = data["text"].ToString();
        // Kept as raw JSON; EMail.detial reads its keys when the mail is opened.
        attach = data["attach"];
        __txt_name.text = title;
        __txt_time.text = Util.time2str(long.Parse(data["atime"].ToString()));
    }

    public void OnPointerClick(PointerEventData data) {
        EMail.instance.detial(id);
    }

    public void OnPointerDown(PointerEventData data) {
        __rect_content.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
    }

    public void OnPointerUp(PointerEventData data) {
        __rect_content.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
    }
}
