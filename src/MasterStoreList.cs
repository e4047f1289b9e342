/*
 * Horizontal list of order cards, rebuilt by show from the inactive template __go_item with one
 * MasterStoreItem per order, set side by side at the template's width. Closing the list returns to
 * the main shop panel at its current index, or closes the whole shop dialog when mainOpen is set.
 */
using UnityEngine;
using System.Collections.Generic;
using libs.FileMgr;
using UnityEngine.UI;


public class MasterStoreList : MonoBehaviour
{
    //面板
    public GameObject __go_scroll;
    //列表容器
    public GameObject __go_content;
    //每个订单
    public GameObject __go_item;
    //loading
    public GameObject __go_loading;
    /// <summary>
    /// Cards keyed by order position; show clears and refills it.
    /// </summary>
    public Dictionary<int, MasterStoreItem> itemList = new Dictionary<int, MasterStoreItem>();
    //关闭按钮
    public Button __btn_close;

    /// <summary>
    /// When true, closing the list closes the shop dialog instead of returning to the main panel;
    /// reset on close.
    /// </summary>
    public bool mainOpen = false;

    void Awake()
    {
        instance = this;
        // The template stays inactive and each clone is activated on its own.
        __go_item.SetActive(false);
        Util.o(__btn_close).press(evt_hide_dialog);

    }
    void evt_hide_dialog(GameObject go, string args)
    {
        Sound.instance.Play("ButtonOff");
        gameObject.SetActive(false);
        if (mainOpen)
        {
            mainOpen = false;
            UIDialog.instance.hide("UI_DIALOG_MAIN_STORE");
        }
        else
        {
            MasterStore.instance.refresh(MasterStore.instance.index);
            MasterStore.instance.__go_main.SetActive(true);
        }
    }
    public void show()
    {
        __go_loading.SetActive(false);
        gameObject.SetActive(true);
        itemList.Clear();
        //清空列表
        for (int i = 0; i < __go_content.transform.childCount; i++) 
        {
            // Destroy is deferred to frame end, so childCount stays fixed during the loop and
            // every old child is removed.
            Destroy(__go_content.transform.GetChild(i).gameObject);
        }
        float width = __go_item.GetComponent<RectTransform>().rect.width;
        //根据订单的数量创建 每个订单时间都不一样 实际只会存在在路上的处于冷却 和完成。
        int len = UserData.instance.ORDER.Count;
        // Content width fits all cards; for example, 3 orders with card width 300 give 900.
        __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(width * len, 0);
        for (int i = 0; i < len; i++)
        {
            GameObject tmp = (GameObject)Instantiate(__go_item);
            tmp.SetActive(true);
            MasterStoreItem item = tmp.GetComponent<MasterStoreItem>();
            item.setData(i);
            tmp.transform.SetParent(__go_content.transform);
            tmp.transform.localPosition = new Vector3(width * i, 0, 0);
            tmp.transform.localScale = __go_item.transform.localScale;
            itemList.Add(i, item);
        }
    }
    static public MasterStoreList instance = null;
}
