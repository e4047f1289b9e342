/*
 * The player profile dialog: it shows the id, nickname, signature, level, a completion total, the
 * VIP and gender icons, an avatar chooser and a horizontal list of visitors. Awake wires up the
 * buttons, then sends request 2011, whose reply display fills in later. It then builds the avatar
 * chooser and fills the profile through update. photolist has to run before update, because update
 * ends with flushPhoto, which marks the chosen avatar among the items that photolist built.
 * setPhoto handles picking another avatar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using libs;
using libs.entity;

public class Info : UIDialogBase
{
    public static Info instance;

    public Image __img_vip;
    public Image __img_icon;
    public Text __txt_userId;
    public Text __txt_nickname;
    public Image __img_gender;
    public Text __txt_complete;
    public Text __txt_sign;
    public Text __txt_lv;
    public Button __btn_edit_sign;

    public Text __txt_empty;
    public GameObject __go_scroll;
    public GameObject __go_content;
    public GameObject __go_item;

    public GameObject __go_ascroll;
    public GameObject __go_acontent;
    public GameObject __go_aitem;


    /// <summary>
    /// Avatar items keyed by avatar index; rebuilt by photolist and read by flushPhoto.
    /// </summary>
    Dictionary<int, UIPhotoItem> photoDict = new Dictionary<int, UIPhotoItem>();
    void Awake()
    {
        instance = this;
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_INFO");
        Util.o(__btn_edit_sign).press(evt_edit_sign);
        
        visitor();
        photolist();
        update();
    }

    public void update()
    {
        __txt_userId.text = Const.Session.viewId.ToString();
        __txt_nickname.text = UserData.instance.nickname;
        // An empty signature is replaced with a fixed default line.
        if (UserData.instance.sign.Equals(string.Empty))
        {
            __txt_sign.text = "这家伙很懒，什么都没有留下。";
        }
        else
        {
            __txt_sign.text = UserData.instance.sign;
        }

        __txt_lv.text = UserData.instance.level.ToString();

        // The completion total is the sum of Conf.build's complete value over every building's
        // staticId; with no buildings it is 0.
        int complete = 0;
        foreach (string key in UserData.instance.BUILD.Keys)
        {
            complete += Conf.build(UserData.instance.BUILD[key].staticId).complete;
        }
        __txt_complete.text = complete.ToString();

        // vip["level"] goes through Int32.Parse, which throws if it is not numeric.
        Tools.setVip(__img_vip, System.Int32.Parse(UserData.instance.vip["level"].ToString()));
        Tools.setGender(__img_gender, UserData.instance.gender);
        flushPhoto(UserData.instance.use_avatar);
    }

    private void visitor()
    {
        Recv.get(2011, "{}", delegate(JsonData res)
        {
            display(res);
        });
    }

    /// <summary>
    /// Changes the avatar locally: it stores the index in UserData, updates the marks and the icon,
    /// and refreshes UIStatus.
    /// </summary>
    public void setPhoto(int index)
    {
        Sound.instance.Play("ButtonOn");
        UserData.instance.use_avatar = index;
        flushPhoto(index);
        UIStatus.instance.update();
    }

    private void flushPhoto(int index)
    {
        // Only the item whose key equals index is toggled on. If index is not a key, all items are
        // off, but the large icon is still set.
        foreach (int key in photoDict.Keys)
        {
            if (index == key)
            {
                photoDict[key].toggle(true);
            }
            else
            {
                photoDict[key].toggle(false);
            }
        }
        Tools.setAvatar(__img_icon, index);
    }

    private void photolist()
    {
        List<int> indexList = new List<int>(); 
        // Gender 1 offers avatars 0 to 3 and gender 2 offers 4 to 7. Any other gender leaves the
        // list empty, which gives zero width and no items.
        if (UserData.instance.gender == 1)
        {
            indexList.Add(0);
            indexList.Add(1);
            indexList.Add(2);
            indexList.Add(3);
        }
        else if (UserData.instance.gender == 2)
        {
            indexList.Add(4);
            indexList.Add(5);
            indexList.Add(6);
            indexList.Add(7);
        }

        photoDict.Clear();
        // Destroy is deferred to the end of the frame, so the child indices stay stable during
        // this loop.
        for (int i = 0; i < __go_acontent.transform.GetChildCount(); i++)
        {
            Destroy(__go_acontent.transform.GetChild(i).gameObject);
        }
        float width = __go_aitem.GetComponent<RectTransform>().rect.width;
        // Items sit side by side: with 150-pixel items and 4 avatars the content is 600 wide, and
        // the items start at x = 0, 150, 300 and 450.
        __go_acontent.GetComponent<RectTransform>().sizeDelta = new Vector2(width * indexList.Count, 0);

        int index = 0;
        for (int i = 0; i < indexList.Count; i++)
        {
            GameObject go = Instantiate(__go_aitem);
            go.SetActive(true);
            UIPhotoItem item = go.GetComponent<UIPhotoItem>();
            item.setData(indexList[i]);
            go.transform.SetParent(__go_acontent.transform);
            go.transform.localPosition = new Vector3(width * index, 0, 0);
            go.transform.localScale = __go_aitem.transform.localScale;
            index++;

            photoDict.Add(indexList[i], item);
        }
    }






    public void display(JsonData data)
    {
        for (int i = 0; i < __go_content.transform.GetChildCount(); i++)
        {
            Destroy(__go_content.transform.GetChild(i).gameObject);
        }

        // A reply that is not an array, or is an empty one, shows the empty text and adds nothing.
        // The old items were already destroyed above.
        if (data.IsArray)
        {
            if (data.Count > 0)
            {
                __txt_empty.gameObject.SetActive(false);
            }
            else
            {
                __txt_empty.gameObject.SetActive(true);
                return;
            }
        }
        else
        {
            __txt_empty.gameObject.SetActive(true);
            return;
        }
            

        float width = __go_item.GetComponent<RectTransform>().rect.width;
        __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(width * data.Count, 0);

        int index = 0;
        for (int i = 0; i < data.Count; i++)
        {
            // Each entry must carry a userId field, and it becomes the object's name.
            string uid = data[i]["userId"].ToString();

            GameObject go = Instantiate(__go_item);
            go.SetActive(true);
            go.name = uid;
            UIFriendItem item = go.GetComponent<UIFriendItem>();
            // Each visitor row is filled through UIFriendItem.setData with a second argument of 2.
            item.setData(data[i], 2);
            go.transform.SetParent(__go_content.transform);
            go.transform.localPosition = new Vector3(width * index, 0, 0);
            go.transform.localScale = __go_item.transform.localScale;
            index++;
        }
    }

    void evt_edit_sign(GameObject go, string args)
    {
        Sound.instance.Play("ButtonOn");
        // The sign dialog is shown before its instance is given the current signature.
        UIDialog.instance.show("UI_DIALOG_SET_SIGN");
        SetSign.instance.setData(UserData.instance.sign);
    }
}
