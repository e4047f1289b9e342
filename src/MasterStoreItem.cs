/*
 * One card in the order list, bound to an order by its position in UserData.instance.ORDER.
 * setData shows a waiting panel with a countdown until the order's delay has passed and it is
 * flagged show and not init. Otherwise it shows the detail panel with item slots, stars, buyer
 * skin, gold and exp. Tapping a ready card or its submit button opens the shop panel on that
 * order, cancel suspends the order, and refresh opens a speed-up offer.
 */
using UnityEngine;
using libs.FileMgr;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;
using DG.Tweening;

public class MasterStoreItem : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler{

    public GameObject __go_detial;
    public GameObject[] __go_item;
    public GameObject[] __go_star;
    public Text __txt_gold;
    public Text __txt_exp;
    public Button __btn_submit;
    public Button __btn_cancel;
    public GameObject __go_wait;
    public Button __btn_refresh;
    public Text __txt_cdtime;
    public Image __img_slider;
    //头像动画
    public SkeletonAnimation __sk_buyer;
    //容器
    public RectTransform __rect_content;
    /// <summary>
    /// Set only by setData; true when the order was ready at that moment, and OnPointerClick
    /// ignores taps while it is false.
    /// </summary>
    int index = 0;
    int orderId = 0;
    bool isread = false;
    void Awake()
    {
        Util.o(__btn_submit).press(evt_handle, "submit");
        Util.o(__btn_cancel).press(evt_handle, "cancel");
        Util.o(__btn_refresh).press(evt_handle, "refresh");
    }
    //计时器
    public void update()
    {
        OrderRole data = UserData.instance.ORDER[index];
        int cd = data.delay - (Util.dt2time() - data.stime);
        if (cd > 0)
        {
            //计算时间
            __txt_cdtime.text = Util.sec2cd(cd);
            __btn_refresh.gameObject.SetActive(true);
        }
        else
        {
            __btn_refresh.gameObject.SetActive(false);
            if (data.show == false || data.init == true)
            {
                __txt_cdtime.text = "在路上";
            }
            else
            {
                __go_wait.SetActive(false);
                __go_detial.SetActive(true);
            }
        }
        __img_slider.fillAmount = (float)(Util.dt2time() - data.stime) / (float)data.delay;
    }
    public void setData(int _index)
    {
        index = _index;
        OrderRole data = UserData.instance.ORDER[index];
        orderId = data.orderId;
        int cd = data.delay - (Util.dt2time() - data.stime);
        // Waiting state when the cooldown is still running, the order is flagged init, or it is
        // not yet shown.
        if (cd > 0 || data.init == true || data.show == false)
        {
            isread = false;
            __go_wait.SetActive(true);
            __go_detial.SetActive(false);
        }
        else
        {
            isread = true;
            __go_wait.SetActive(false);
            __go_detial.SetActive(true);
        }
        update();
        JsonData item = data.item;
        for (int i = 0; i < __go_item.Length; i++)
        {
            if (i < item.Count)
            {
                __go_item[i].SetActive(true);
                Image icon = __go_item[i].transform.FindChild("icon").GetComponent<Image>();
                Text num = __go_item[i].transform.FindChild("num").GetComponent<Text>();
                Image complete = __go_item[i].transform.FindChild("complete").GetComponent<Image>();
                int itemId = int.Parse(item[i]["itemId"].ToString());
                common.Atlas.setName(icon, Conf.item(itemId).icon, 60);
                num.text = item[i]["num"].ToString();
                // A slot shows a check instead of its count when the player already holds at least
                // the required amount.
                if (UserData.instance.itemNum(itemId) >= int.Parse(num.text))
                {
                    num.enabled = false;
                    complete.gameObject.SetActive(true);
                }
                else
                {
                    num.enabled = true;
                    complete.gameObject.SetActive(false);
                }
            }
            else
            {
                __go_item[i].SetActive(false);
            }
        }
        //显示星星
        for (int i = 0; i < __go_star.Length; i++) 
        {
            // The first data.star stars are shown and the rest hidden.
            if (i < data.star)
            {
                __go_star[i].SetActive(true);
            }
            else
            {
                __go_star[i].SetActive(false);
            }
        }
        //显示头像
        __sk_buyer.initialSkinName = "xfz_" + data.style;
        __sk_buyer.Reset();
        __txt_gold.text = data.gold.ToString();
        __txt_exp.text = data.exp.ToString();
    }
    //按钮点击事件
    void evt_handle(GameObject go, string args)
    {
        //提交
        if (args.Equals("submit"))
        {
            Sound.instance.Play("ButtonOn");
            // Same path as tapping the card, but without the isread check.
            Guide.instance.SelectOrder();
            //关闭list  打开main
            MasterStore.instance.__go_main.SetActive(true);
            MasterStore.instance.refresh(index);
            MasterStoreList.instance.gameObject.SetActive(false);
        }
        else if (args.Equals("cancel"))
        {
            Sound.instance.Play("ButtonOff");
            //挂起这个订单
            Order.instance.gotoBack(orderId, 2);
            MasterStoreList.instance.show();
        }
        else if (args.Equals("refresh"))
        {
            Sound.instance.Play("ButtonOn");
            //刷新订单列表时间
            int len = UserData.instance.ORDER.Count;
            int to = 0;
            OrderRole data = null;
            for (int i = 0; i < len; i++)
            {
                data = UserData.instance.ORDER[i];
                int cd = data.delay - (Util.dt2time() - data.stime);
                if (cd > 0)
                {
                    to = i;
                    break;
                }
            }
            if (data != null)
            {
                UIDialog.instance.show("UI_DIALOG_SPEED_UP_CONFIRM");
                SpeedUpConfirm.instance.setDataByRank(2, data.delay, data.stime, to);
            }
        }
    }

    //按钮点击事件
    public void OnPointerClick(PointerEventData data)
    {
        Sound.instance.Play("ButtonOn");
        if (isread == false)
        {
            return;
        }
        Guide.instance.SelectOrder();
        //关闭list  打开main
        MasterStore.instance.__go_main.SetActive(true);
        MasterStore.instance.refresh(index);
        MasterStoreList.instance.gameObject.SetActive(false);
    }

    //鼠标下
    public void OnPointerDown(PointerEventData data)
    {
        // Pressing shrinks the card to 0.95 over 0.3 s; releasing restores it.
        __rect_content.DOScale(new Vector3(0.95f, 0.95f, 0.95f), .3f);
    }

    //鼠标上
    public void OnPointerUp(PointerEventData data)
    {
        __rect_content.DOScale(new Vector3(1f, 1f, 1f), .3f);
    }
}
