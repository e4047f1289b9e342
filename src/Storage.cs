/*
 * Shows the player's inventory as a three-column grid of cells in a sliding panel, with one tab
 * for items whose config typeId is 2 and one for all other items. display rebuilds the cells from
 * UserData capacity and counts, then displayStorage fills them in order and records each shown
 * item in data. refresh uses data to update one count in place. Update deactivates cells far from
 * the viewport about every 0.1 s. StorageItem is the cell: it shows an icon and a count and, on
 * click, passes the item to Build or Market depending on its type. display must run before
 * displayStorage, since the fill uses the cells display creates.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using DG.Tweening;
using libs.obdeno;

public class Storage : MonoBehaviour 
{
    /// <summary>
    /// Slots added per extension: capacity is PACK_TOTAL plus PACK_EXTEND times this, so 20 base
    /// slots and 2 extensions give 26.
    /// </summary>
    public const int EXTEND_STEP = 3;

    public GameObject __go_scroll;
    public GameObject __go_content;
    public GameObject __go_item;
    public GameObject __go_loading;
    public Button __btn_item;
    public Button __btn_build;
    public Button __btn_storage;
    public Button __btn_extend;
    public Text __txt_capacity;

    private RectTransform scrollRect;
    private float updateDelay = 0f;
    private int total = 0;
    /// <summary>
    /// Maps item id to the cell showing it; each displayStorage rebuilds it, so refresh can update
    /// one cell without a refill.
    /// </summary>
    private Dictionary<int, StorageItem> data = new Dictionary<int, StorageItem>();
    /// <summary>
    /// Every cell created by display, in grid order; displayStorage fills them from the front.
    /// </summary>
    private List<StorageItem> elemList = new List<StorageItem> ();

    public bool isShow = false; // 是否显示

    /// <summary>
    /// Current tab: 1 lists every item whose config typeId is not 2, and any other value lists
    /// type-2 items.
    /// </summary>
    public int typeId = 1;

    public static Storage instance = null;

    private void Awake()
    {
        Util.o(__btn_storage).press(evt_toggle_storage);
        Util.o(__btn_extend).press(evt_extend);
        Util.o(__btn_item).press(evt_display_item);
        Util.o(__btn_build).press(evt_display_build);
        instance = this;
        scrollRect = __go_scroll.GetComponent<RectTransform> ();
        // Builds the initial grid for the tab in typeId, so cells exist before show or refresh
        // fills them.
        display(typeId, null);
    }

    /**
     * 更新列表
     */
    void Update()
    {
        // The visibility pass runs at most about every 0.1 s rather than every frame; the timer is
        // reset here and grows by deltaTime below.
        if (updateDelay > 0.1f)
        {
            updateDelay = 0;
            for (int i = 0; i < elemList.Count; i++)
            {
                // A cell stays active while its y in the scroll view's local space is within the
                // view height plus 120 units in either direction, so only cells near the visible
                // area stay active.
                if( Mathf.Abs(scrollRect.InverseTransformPoint(elemList[i].transform.position).y) < scrollRect.rect.height + 120)
                {
                    if (elemList[i].gameObject.activeSelf == false)
                    {
                        elemList[i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (elemList[i].gameObject.activeSelf)
                    {
                        elemList[i].gameObject.SetActive(false);
                    }
                }
            }
        }
        updateDelay += Time.deltaTime;
    }

    public void shake()
    {
        // Scale is reset first so repeated shakes start from 1; the grow tween and the return
        // tween, delayed 0.11 s, each last 0.2 s.
        __btn_storage.transform.localScale = new Vector3(1f, 1f, 1f);
        __btn_storage.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.2f);
        __btn_storage.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetDelay(0.11f);
    }

    private void evt_display_item(GameObject go, string args)
    {
        Sound.instance.Play("ButtonOn");
        display(1, null);
    }

    private void evt_display_build(GameObject go, string args)
    {
        Sound.instance.Play("ButtonOn");
        display(2, null);
    }
    private void evt_extend(GameObject go, string args)
    {
        Sound.instance.Play("ButtonOn");
        UIDialog.instance.show("UI_DIALOG_STORAGE_EXTEND");
    }

    /**
     * 用户初始化数据后，调用
     */
    public void display(int _typeId, List<int> ids)
    {
        typeId = _typeId;
        total = UserData.instance.PACK_TOTAL + UserData.instance.PACK_EXTEND * EXTEND_STEP;
        // 计算容量
        int pt = 0;
        int nums = 0;
        int pt2 = 0;
        // Every item with a positive count uses a slot (pt); nums counts the non-type-2 items when
        // the tab is 1, and pt2 counts the type-2 items.
        foreach (int key in UserData.instance.ITEM.Keys)
        {
            int n = UserData.instance.ITEM[key];
            if (n > 0)
            {
                if (_typeId == 1 && Conf.item(key).typeId != 2)
                {
                    nums++;
                }
                else if(Conf.item(key).typeId == 2)
                {
                    pt2++;
                }
                pt++;
            }
        }

        // The label shows slots used by both tabs over full capacity.
        __txt_capacity.text = pt + "/" + total;
        // The tab gets the free slots plus slots for its own items. Example: capacity 26 with 8
        // used, 3 of them type 2: tab 1 gets 26 - 8 + 5 = 23 cells, tab 2 gets 26 - 8 + 3 = 21.
        if (_typeId == 1)
        {
            total = total - pt + nums;
        }
        else
        {
            total = total - pt + pt2;
        }
        elemList.Clear();
        // Destroy takes effect only at the end of the frame, so childCount stays fixed while this
        // loop runs and every old cell is removed.
        for (int i = 0; i < __go_content.transform.childCount; i++)
        {
            Destroy(__go_content.transform.GetChild(i).gameObject);
        }
        // The cell step is the template size less 2, so neighbouring cells overlap by 2 units.
        float dy = __go_item.GetComponent<RectTransform>().rect.height - 2;
        float dx = __go_item.GetComponent<RectTransform>().rect.width - 2;

        // Content height fits ceil(total / 3) rows, so 23 cells need 8 rows; zero cells give zero
        // height.
        __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, dy * Mathf.CeilToInt(total / 3f));
        int inRow = 0;
        int row = 0;
        int column = 0;
        for (int i = 0; i < total; i++)
        {
            // 显示剩余数量个物品格子
            GameObject go = GameObject.Instantiate(__go_item) as GameObject;
            StorageItem sc = go.GetComponent<StorageItem>();
            sc.clear();
            go.transform.SetParent(__go_content.transform);
            // Rows go downward, hence the negated y.
            go.transform.localPosition = new Vector3(dx * column, row * dy * -1, 0);
            go.transform.localScale = __go_item.transform.localScale;
            column++;
            inRow++;
            // Three cells per row: zero-based cell 4 lands at row 1, column 1.
            if (inRow == 3)
            {
                row++;
                inRow = 0;
                column = 0;
            }
            elemList.Add(sc);
        }
        // Clones copy the template's active state, so cells made on later calls start inactive
        // until Update shows those near the viewport.
        __go_item.SetActive(false);
        displayStorage(typeId, ids);
    }

    /**
     * 显示面板
     */
    public void show()
    {
        GetComponent<RectTransform>().DOAnchorPos(new Vector2(480f, 0f), 0.3f);
        isShow = true;
        __go_content.SetActive(true);
        // Refills the existing cells from current UserData without recreating them, so counts that
        // changed while the panel was hidden are shown.
        displayStorage(typeId, null);
        Build.instance.Collider2D(false, false) ;
    }
    /**
     * 隐藏面板
     */
    public void hide()
    {
        // The content is deactivated only once the slide finishes, so the cells stay visible while
        // the panel moves out.
        GetComponent<RectTransform>().DOAnchorPos(new Vector2(62f, 0f), 0.3f).OnComplete(delegate() {
            __go_content.SetActive(false);
        });
        isShow = false;
        Build.instance.Collider2D(true, true);
    }

    /**
     * 按钮事件，是否显示储藏室
     */
    public void evt_toggle_storage(GameObject go, string args)
    {
        Build.instance.unCollider();
        if (isShow)
        {
            Sound.instance.Play("ButtonOff");
            hide();
        }
        else
        {
            Sound.instance.Play("ButtonOn");
            show();
        }
    }

    /**
     * 刷新物品显示
     */
    public void refresh(int itemId)
    {
        // An item already in a cell only needs its count text updated; an item not yet shown needs
        // a slot, so every cell is refilled.
        if (instance.data.ContainsKey(itemId))
        {
            instance.data[itemId].refresh();
        }
        else
        {
            displayStorage(typeId, null);
        }

        // Market may not exist, hence the null check; it gets the same item id.
        if (Market.instance != null)
        {
            Market.instance.refresh(itemId);
        }
    }

    /**
     * 显示储物格子
     */
    private void displayStorage(int type, List<int> ids)
    {
        data.Clear();
        int index = 0;
        List<int> items = new List<int>();
        // Tab 1 with ids lists those ids first, in the given order and whatever their count or
        // type, then every other owned non-type-2 item. ids must not repeat an id, since data.Add
        // would throw on the second one.
        if (type == 1)
        {
            if (ids != null)
            {
                for (int k = 0; k < ids.Count; k++)
                {
                    items.Add(ids[k]);
                }
                foreach (int key in UserData.instance.ITEM.Keys)
                {
                    int num = UserData.instance.ITEM[key];
                    if (num > 0 && Conf.item(key).typeId != 2 && ids.Contains(key) == false)
                    {
                        items.Add(key);
                    }
                }
            }
            else
            {
                foreach (int key in UserData.instance.ITEM.Keys)
                {
                    int num = UserData.instance.itemNum(key);
                    if (num > 0 && Conf.item(key).typeId != 2 )
                    {
                        items.Add(key);
                    }
                }
            }
        }
        else
        {
            foreach (int key in UserData.instance.ITEM.Keys)
            {
                int num = UserData.instance.itemNum(key);
                if (num > 0 && Conf.item(key).typeId == 2)
                {
                    items.Add(key);
                }
            }
        }
        int actNums = 0;
        // 遍历身上物品
        for (int i = 0; i < items.Count; i++)
        {
            // The fill stops once every cell is used; items past capacity get no cell and no entry
            // in data.
            if (index >= elemList.Count)
            {
                break;
            }
            int key = items[i];
            int num = UserData.instance.itemNum(key);
            // Clears any highlight left from an earlier fill before the cell is reused.
            elemList[index].unblink();
            if (ids != null && ids.Contains(key))
            {
                elemList[index].blink();
                if (num <= 0)
                {
                    ++actNums;
                }
            }
            // The count is shown even when it is zero, in which case setData colours it red.
            elemList[index].setData(key, num, 90, 1);
            data.Add(key, elemList[index]);
            index++;
            if (index >= elemList.Count)
            {
                break;
            }
        }
        // Cells past the items left are emptied, so none keeps an item that was used up.
        for (; index < elemList.Count; index++)
        {
            elemList[index].unblink();
            elemList[index].clear();
        }

        __go_loading.SetActive(false);
    }

    private void hideContent()
    {
        __go_content.SetActive(false);
    }
}

/// <summary>
/// 储藏室物品
/// </summary>
public class StorageItem : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, ISelectHandler
{
    public Image __img_bg;
    public Image __img_icon;
    public Text __txt_num;
    public GameObject __go_num;
    // 物品ID
    private int itemId = -1;
    // 类型  1 储藏室点击   2 上架面板选择物品
    private int type = 1;

    /// <summary>
    /// rule is passed unchanged to Atlas.setName with the icon name; _type selects what
    /// OnPointerClick does.
    /// </summary>
    public void setData(int id, int num, int rule,int _type)
    {
        itemId = id;
        type = _type;
        __go_num.SetActive(true);
        __img_icon.gameObject.SetActive(true);
        entity.ItemVo item = Conf.item(id);
        common.Atlas.setName(__img_icon, item.icon, rule);
        // A count of zero or less is drawn red, any other count in brown.
        if (num <= 0)
        {
            __txt_num.color = new Color(1, 0, 0);
        }
        else
        {
            __txt_num.color = new Color(175f/ 255f, 95f/ 255f, 40f/ 255f);
        }
        __txt_num.text = num.ToString();
    }

    /**
     * 清理物品图标
     */
    public void clear()
    {
        // itemId -1 makes OnPointerClick ignore the cell, since it acts only on ids above 0.
        itemId = -1;
        __go_num.SetActive(false);
        __img_icon.gameObject.SetActive(false);
    }

    public void OnSelect(BaseEventData data)
    {
        UITouchArea.instance.stopDrag();
    }

    public void OnPointerClick(PointerEventData data)
    {
        Sound.instance.Play("ButtonOn");
        // Acts only on a filled cell whose item is still owned, so a cell showing 0 does nothing
        // when clicked.
        if (itemId > 0 && UserData.instance.itemNum(itemId) > 0)
        {
            if (type == 1)
            {
                // 放置
                entity.ItemVo item = Conf.item(itemId);
                // Only type-2 items act on this path, going to Build.useAdorn with their buildId;
                // other items do nothing.
                if (item.typeId == 2)
                {
                    // 插饰品
                    Build.instance.useAdorn(itemId, item.buildId);
                }
                else
                {
                    // 放置建筑
                }
            }
            else
            {
                // Any type other than 1 passes the item to Market's sell selection.
                Market.instance.setSell(itemId);
            }
        }
    }

    /**
     * 高亮提示
     */
    public void blink()
    {
        // Fades the background to half alpha and back, 0.5 s each way, for 9999 loops unless
        // unblink kills it first.
        __img_bg.DOFade(0.5f, 0.5f).SetLoops(9999, LoopType.Yoyo);
    }

    public void unblink()
    {
        // The colour is set before DOKill(false), which stops the tween without completing it, so
        // the background stays fully transparent.
        __img_bg.color = new Color(0f, 0f, 0f, 0f);
        __img_bg.DOKill(false);
    }

    public void refresh()
    {
        // Reads the live count for the stored itemId; only the text changes, not its colour.
        __txt_num.text = UserData.instance.itemNum(itemId).ToString();
    }

    public void OnPointerDown(PointerEventData data)
    {
        // The icon shrinks to 0.95 while pressed and returns to 1 on release, 0.3 s each way.
        __img_icon.transform.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
    }

    public void OnPointerUp(PointerEventData data)
    {
        __img_icon.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
    }
}
