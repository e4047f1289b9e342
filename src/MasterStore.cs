/*
 * Drives the main shop panel for fulfilling one order, the entry at `index` in
 * UserData.instance.ORDER. Each owned-item button sells one unit toward the order. The sale is
 * counted in `memory`, an icon flies into the basket and the order's slots are redrawn. When every
 * slot reaches its required count, the items are taken from UserData, gold and exp are granted,
 * and a reward animation hides the dialog and ends in `selled`. `fulling` holds the finished order
 * while that animation runs. Closing the dialog or opening the list early calls `selled` straight
 * away, which kills the running tweens.
 */
using UnityEngine;
using System.Collections.Generic;
using libs.FileMgr;
using DG.Tweening;
using LitJson;
using UnityEngine.UI;

/*
 * 掌柜商店
 */
public partial class MasterStore : UIDialogBase
{

    /// <summary>
    /// Singleton set in Awake; MasterStoreItem and MasterStoreList reach the shop panel through it.
    /// </summary>
    static public MasterStore instance = null;
    public GameObject __go_main;
    //list
    public MasterStoreList __ms_order_list;
    //物品 拥有
    public GameObject[] __have_item;
    //物品 出售
    public GameObject[] __sell_item;
    //物品 星星
    public GameObject[] __go_star;
    //框子
    public GameObject __go_basket;
    public Text __txt_gold;
    public Text __txt_exp;
    //list按钮
    public Button __btn_openList;
    /// <summary>
    /// Position of the order being filled in UserData.instance.ORDER; evt_sell and sellItem read
    /// the order through it.
    /// </summary>
    public int index = 0;
    /// <summary>
    /// Passed to Order.instance.gotoBack in selled, with 1 as the second argument.
    /// </summary>
    public int orderId = 0;

    //奖励值体现
    public GameObject __go_money;
    public GameObject __go_gold;
    public Text __go_money_val;
    public Text __go_gold_val;

    //精灵动画
    public SkeletonAnimation __sk_buyer;
    public SkeletonAnimation __sk_seller;
    /// <summary>
    /// Registers the singleton and the button handlers. Each owned-item button passes its array
    /// position as a string, which evt_sell parses back to index the order's item list.
    /// </summary>
    void Awake()
    {
        instance = this;
        //关闭窗口
        Util.o(__btn_close).press(evt_hide_window, "UI_DIALOG_MAIN_STORE");
        //打开订单列表
        Util.o(__btn_openList).press(evt_open_list);
        //出售按钮点击事件
        for (int i = 0; i < __have_item.Length; i++)
        {
            Util.o(__have_item[i].GetComponent<Button>()).press(evt_sell, i.ToString());
        }
    }
    void evt_hide_window(GameObject go, string args)
    {
        Sound.instance.Play("ButtonOff");
        // While the user's step equals 102702 the close request is ignored, apart from the sound.
        if (UserData.instance.step == 102702)
        {
            return;
        }
        // If an order is complete but its reward animation is still running, selled runs first, so
        // the order is still submitted before the dialog hides.
        if (fulling != null)
        {
            selled(fulling);
        }
        evt_hide_dialog(go, args);
    }

    /// <summary>
    /// Units of each itemId already put toward the current order; sellItem treats a slot as done
    /// once this reaches the slot's num.
    /// </summary>
    Dictionary<int, int> memory = new Dictionary<int, int>();
    /// <summary>
    /// Label per itemId showing the owned count; it is changed by parsing and rewriting its text,
    /// so the text must always hold an integer.
    /// </summary>
    Dictionary<int, Text> haveNum = new Dictionary<int, Text>();
    /// <summary>
    /// Count per itemId that the player must hold before evt_sell accepts a sale.
    /// </summary>
    Dictionary<int, int> sellNum = new Dictionary<int, int>();
    Dictionary<int, GameObject> questionDict = new Dictionary<int, GameObject>();
    /// <summary>
    /// Adds num to the shown owned count and hides that item's question marker; an itemId missing
    /// from either dictionary throws KeyNotFoundException.
    /// </summary>
    public void updateHaveNum(int itemId, int num)
    {
        haveNum[itemId].text = (int.Parse(haveNum[itemId].text) + num).ToString();
        questionDict[itemId].SetActive(false);
    }
    /// <summary>
    /// Opens the not-enough dialog, asking for one unit of itemId.
    /// </summary>
    void evt_question(int itemId) 
    {
        //弹出包打开窗口
        UIDialog.instance.show("UI_DIALOG_UNENOUGH");
        Dictionary<int, int> u = new Dictionary<int, int>();
        u.Add(itemId, 1);
        Unenough.instance.setData(1, u);
    }
    /// <summary>
    /// Submits a finished order first, the same as closing does, then hides the main panel and
    /// shows the order list.
    /// </summary>
    void evt_open_list(GameObject go, string args)
    {
        Sound.instance.Play("ButtonOn");
        if (fulling != null)
        {
            selled(fulling);
        }
        __ms_order_list.show();
        __go_main.SetActive(false);
    }
    /// <summary>
    /// Example: a slot needs num 3 and sellNum is 3 while the player holds 5. Three clicks raise
    /// memory to 1, 2 and 3 and fly one icon each. A fourth click returns at the memory check
    /// without any effect.
    /// </summary>
    void evt_sell(GameObject go, string args)
    {
        Sound.instance.Play("WorkYield");
        int num = int.Parse(UserData.instance.ORDER[index].item[int.Parse(args)]["num"].ToString());
        int itemId = int.Parse(UserData.instance.ORDER[index].item[int.Parse(args)]["itemId"].ToString());
        int userHaveNum = UserData.instance.itemNum(itemId);
        // Holdings are not reduced until the order completes, so this compares full inventory with
        // the requirement. Example: need 3 and hold 1 reports a shortfall of 2.
        if (userHaveNum < sellNum[itemId])
        {
            //弹出包打开窗口
            UIDialog.instance.show("UI_DIALOG_UNENOUGH");
            Dictionary<int, int> u = new Dictionary<int, int>();
            u.Add(itemId, sellNum[itemId] - userHaveNum);
            Unenough.instance.setData(3, u);
            return;
        }
        
        //已出售数量 + 1
        if (memory.ContainsKey(itemId))
        {
            if (memory[itemId] >= num)
            {
                return;
            }
            else
            {
                memory[itemId] += 1;
            }
        }
        else
        {
            memory.Add(itemId, 1);
        }
        //当前物品持有数少1
        haveNum[itemId].text = (int.Parse(haveNum[itemId].text) - 1).ToString();

        Guide.instance.ClickSellItem();
        // The flight starts from the clicked button's local position.
        sellItem(go.transform.localPosition, itemId);
    }



    /// <summary>
    /// Completed order waiting for its reward animation, null otherwise. When it is non-null,
    /// selled and the close and list handlers know that tweens and the flying icon must be cleaned
    /// up.
    /// </summary>
    OrderRole fulling = null;
    /// <summary>
    /// Spawns a temporary icon 120 units left of begin and tweens it to the basket over 1.5 s,
    /// shrinking it to 0.4 after 0.5 s. It then redraws every slot from memory. full starts true
    /// and any slot below its num clears it. The tween's lambda captures the variable itself, so
    /// the completion check sees the value set by the loop below.
    /// </summary>
    public void sellItem(Vector3 begin, int itemId)
    {
        GameObject tmp = new GameObject();
        // The icon's RectTransform is kept in the field trans so that selled can kill its tweens
        // and destroy it.
        trans = tmp.AddComponent<RectTransform>();
        trans.SetParent(transform);
        trans.localScale = new Vector3(1, 1, 1);
        Image icon = tmp.AddComponent<Image>();
        common.Atlas.setName(icon, Conf.item(itemId).icon, 80);
        trans.localPosition = new Vector3(begin.x - 120, begin.y, 0);
        bool full = true;
        OrderRole data = UserData.instance.ORDER[index];
        Vector3 to = __go_basket.GetComponent<RectTransform>().position + new Vector3(-0.5f, 1f, 0);
        trans.DOMoveX(to.x, 1.5f).SetEase(Ease.Unset);
        trans.DOMoveY(to.y, 1.5f).SetEase(Ease.Unset).OnComplete(() => {
            Destroy(tmp);
            if (full)
            {
                gotobackAnm();
            }
        });
        trans.DOScale(new Vector3(0.4f, 0.4f, 0.4f), 1f).SetDelay(0.5f);//缩放
        JsonData item = data.item;
        for (int i = 0; i < __sell_item.Length; i++) 
        {
            // Slots beyond the order's item count are left untouched.
            if (i < item.Count)
            {
                Text num_txt = __sell_item[i].transform.FindChild("num").GetComponent<Text>();
                Image complete = __sell_item[i].transform.FindChild("complete").GetComponent<Image>();
                Image m_basket = __sell_item[i].transform.FindChild("basket").GetComponent<Image>();
                Text num_val = __sell_item[i].transform.FindChild("basketVal").GetComponent<Text>();
                m_basket.gameObject.SetActive(false);
                num_val.gameObject.SetActive(false);
                int itemIndex = int.Parse(item[i]["itemId"].ToString());

                // A complete slot shows its check and hides the count; a slot that is partly
                // filled also shows the basket with how many units went in.
                if (memory.ContainsKey(itemIndex) && memory[itemIndex] >= int.Parse(item[i]["num"].ToString()))
                {
                    complete.gameObject.SetActive(true);
                    num_txt.enabled = false;
                }
                else
                {
                    complete.gameObject.SetActive(false);
                    num_txt.enabled = true;
                    full = false;
                }
                //显示填入
                if (memory.ContainsKey(itemIndex) && memory[itemIndex] < int.Parse(item[i]["num"].ToString()))
                {
                    m_basket.gameObject.SetActive(true);
                    num_val.gameObject.SetActive(true);
                    num_val.text = memory[itemIndex].ToString();
                }
            }
        }

        if (full)
        {
            //出售提交完成
            fulling = data;
            // Sold units leave the inventory only at completion: one addItem call per slot
            // subtracts its memory count.
            for (int i = 0; i < __sell_item.Length; i++)
            {
                if (i < item.Count)
                {
                    int itemIndex = int.Parse(item[i]["itemId"].ToString());
                    UserData.instance.addItem(itemIndex, memory[itemIndex] * -1);
                }
            }
            __go_gold.SetActive(true);
            __go_money.SetActive(true);
            // The gold label is filled before the gold is added below, so it shows the old balance
            // until the rotation finishes and rewrites it.
            __go_gold_val.text = UserData.instance.gold.ToString();
            __go_money_val.text = __txt_gold.text;

            RectTransform trans2 = __go_money.GetComponent<RectTransform>();
            trans2.anchoredPosition = new Vector2(550f, -350f);
            trans2.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            trans2.DOScale(new Vector3(1f, 1f, 1f), 1.5f);
            // One full turn in 1 s while scaling up from 0.1. On completion the dialog hides and
            // selled submits the order after fulling is cleared, so its tween cleanup is skipped.
            trans2.DOLocalRotate(new Vector3(0, 0, 361), 1, RotateMode.FastBeyond360).SetEase(Ease.Linear).OnComplete(() =>
            {
                __go_gold_val.text = UserData.instance.gold.ToString();
                Sound.instance.Play("GetGold");
                UIDialog.instance.hide("UI_DIALOG_MAIN_STORE");
                fulling = null;
                selled(data);
            });
            // Gold and exp rewards both pass through UserData.buffer, each with a different first
            // argument.
            UserData.instance.addGold(UserData.instance.buffer(3, data.gold));
            UserData.instance.addExp(UserData.instance.buffer(4, data.exp));
        }
    }
    /// <summary>
    /// Moves the basket along four local waypoints in 1.2 s. From the second waypoint on it is
    /// placed behind its siblings, and at the fourth the buyer is rotated. On completion the seller
    /// switches animation and the buyer slides to (150, -15) over 2 s.
    /// </summary>
    void gotobackAnm()
    {
        Vector3[] pathToGoBack = new Vector3[] { new Vector3(20, 50, 0), new Vector3(50, 0, 0), new Vector3(100, 50, 0), new Vector3(150, -120, 0) };

        __go_basket.transform.DOLocalPath(pathToGoBack, 1.2f, PathType.Linear, PathMode.Ignore).OnWaypointChange((indexs) =>
        {
            if (indexs >= 1)
            {
                __go_basket.transform.SetAsFirstSibling();
            }
            if (indexs >= 3)
            {
                __sk_buyer.gameObject.transform.localRotation = new Quaternion(0f, 180, 0, 0);
            }
        }).OnComplete(() =>
        {
            __sk_seller.AnimationName = "xiexiehuigu";
            __sk_seller.Reset();
            __sk_buyer.GetComponent<RectTransform>().DOAnchorPos(new Vector2(150, -15), 2f).SetEase(Ease.Unset);
        });
    }

    /// <summary>
    /// Reached from the reward tween, from closing the dialog or from opening the list. When
    /// fulling is set, the animation tweens are killed, the reward hidden and the flying icon
    /// destroyed. In every case the order is sent back through Order.gotoBack, the view refreshed
    /// at 0, an event recorded and the guide hand hidden.
    /// </summary>
    void selled(OrderRole data)
    {
        Debug.Log("selled.........");
        if (fulling != null)
        {
            __go_basket.transform.DOKill();
            __go_money.GetComponent<RectTransform>().DOKill();
            __go_money.SetActive(false);
            trans.DOKill();
            if (trans != null)
            {
                Destroy(trans.gameObject);
            }
        }
        Order.instance.gotoBack(orderId, 1);
        refresh(0);
        //完成任务 提交订单
        UserData.instance.SetEvent(9, 1);

        Guide.instance.__ui_hand.SetActive(false);
        fulling = null;
    }

    /// <summary>
    /// Latest flying icon created by sellItem; each sale overwrites it.
    /// </summary>
    RectTransform trans;
}
