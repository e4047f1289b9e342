/*
 * Runs the lottery dialog. On first enable it builds one tab per lottery label and shows the
 * selected label's prizes in a horizontal scroll list, along with a countdown and a luck meter.
 * The submit buttons draw 1 or 10 prizes: begin checks the balance, then consume runs a callback
 * that picks results, updates luck, animates reward cards and grants the rewards. focusId is the
 * shared state that every Conf.lotlabel lookup reads. elemList feeds the visibility pass in
 * Update, and dust keeps the reward cards until the result button clears them.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using common;

public class Lottery : UIDialogBase {

    /// <summary>
    /// Set in Awake. LotteryItem.setData reads getIcon through this field, so the dialog must have
    /// awoken before any prize card is filled.
    /// </summary>
    public static Lottery instance;

    public Button __btn_submit1;
    public Button __btn_submit2;
    public Text __txt_price1;
    public Text __txt_price2;
    public Image __img_price1;
    public Image __img_price2;
    public Text __txt_luck;
    public Image __img_luck_slider;
    public Text __txt_cdtime;
    public GameObject __go_scroll;
    public GameObject __go_content;
    public GameObject __go_item;
    public GameObject __go_loading;
    public GameObject[] __go_label;
    public Transform __tran_content;
    public GameObject __go_mask;
    public GameObject __go_rewitem;
    public Button __btn_submit;

    private RectTransform rectTransform;
    
    /// <summary>
    /// Id of the selected label. update, display and begin all read their label config through it,
    /// so display must set it before the others run.
    /// </summary>
    private int focusId;

    /// <summary>
    /// Accumulated frame time that throttles the visibility pass in Update to roughly every 0.1
    /// seconds.
    /// </summary>
    private float updateDelay;

    /// <summary>
    /// Prize cards created by display. Update reads this list to show or hide each card.
    /// </summary>
    private List<GameObject> elemList = new List<GameObject>();

    /// <summary>
    /// Target local positions for ten-draw reward cards in a 5x2 grid. The rows sit at y 150 and y
    /// -20, and the columns run from x -300 to 300 in steps of 150. Result index i goes to pos[i],
    /// so only indices 0 to 9 have a slot.
    /// </summary>
    private Dictionary<int, Vector3> pos = new Dictionary<int, Vector3>();

    /// <summary>
    /// Reward cards spawned by begin. They stay on screen until evt_close_res destroys them.
    /// </summary>
    private List<GameObject> dust = new List<GameObject>();

    void Awake () {
        instance = this;

        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_LOTTERY");
        // The argument strings are parsed by evt_submit into the draw count that begin branches
        // on.
        Util.o(__btn_submit1).press(evt_submit, "1");
        Util.o(__btn_submit2).press(evt_submit, "10");
        Util.o(__btn_submit).press(evt_close_res);

        rectTransform = __go_scroll.GetComponent<RectTransform>();

        pos.Add(0, new Vector3(-300, 150, -1));
        pos.Add(1, new Vector3(-150, 150, -1));
        pos.Add(2, new Vector3(0, 150, -1));
        pos.Add(3, new Vector3(150, 150, -1));
        pos.Add(4, new Vector3(300, 150, -1));
        pos.Add(5, new Vector3(-300, -20, -1));
        pos.Add(6, new Vector3(-150, -20, -1));
        pos.Add(7, new Vector3(0, -20, -1));
        pos.Add(8, new Vector3(150, -20, -1));
        pos.Add(9, new Vector3(300, -20, -1));
    }

    /// <summary>
    /// The loading object doubles as a not-yet-initialized flag. init hides it, so later enables
    /// only reveal the existing content.
    /// </summary>
    void OnEnable () {
        if (__go_loading.activeSelf == true) {
            __go_content.SetActive(false);
            init();
        } else {
            __go_content.SetActive(true);
        }
    }

    void Update () {
        // Hides cards whose horizontal distance from the scroll's pivot, in scroll-local space, is
        // at least the scroll width. For example, with width 600, a card at local x 650 is hidden
        // and one at x -400 is shown. SetActive is called only when the state changes.
        if (updateDelay > 0.1f) {
            updateDelay = 0;
            for (int i = 0; i < elemList.Count; i++ ) {
                float x = Mathf.Abs(rectTransform.InverseTransformPoint(elemList[i].transform.position).x);
                bool show = x < rectTransform.rect.width;
                if (show != elemList[i].activeSelf) {
                    elemList[i].SetActive(show);
                }
            }
        }

        updateDelay += Time.deltaTime;
    }

    /// <summary>
    /// Refreshes the countdown and luck meter. cd is etime minus the seconds elapsed since otime:
    /// with etime 3600 and 600 seconds elapsed, 3000 seconds remain. Luck is 0 when the label has
    /// no entry yet. The float cast prevents integer division, so 30 out of 100 fills 0.3 rather
    /// than 0.
    /// </summary>
    public void update () {
        int time = Util.str2time(Conf.lotlabel(focusId).otime);
        int cd = Conf.lotlabel(focusId).etime - (Util.dt2time() - time);
        __txt_cdtime.text = Util.sec2cd(cd);

        int luck = 0;
        if (UserData.instance.lotteryLuck.ContainsKey(focusId)) {
            luck = UserData.instance.lotteryLuck[focusId];
        }

        __txt_luck.text = luck + "/" + Conf.lotlabel(focusId).luckTotal;

        __img_luck_slider.fillAmount = (float)luck / Conf.lotlabel(focusId).luckTotal;
    }
	
	void evt_select_lable (GameObject go, string args) {
        Sound.instance.Play("ButtonOn");
        // The tab argument is the label key string set in init.
        display(int.Parse(args));
    }

    void evt_submit (GameObject go, string args) {
        Sound.instance.Play("ButtonOn");
        begin(focusId, int.Parse(args));
    }

    /// <summary>
    /// Clears the last draw's reward cards and hides the mask and this button, so the dialog is
    /// ready for another draw.
    /// </summary>
    void evt_close_res (GameObject go, string args) {
        Sound.instance.Play("ButtonOn");
        for (int i = 0; i < dust.Count; i++) {
            Destroy(dust[i]);
        }
        dust.Clear();
        
        __go_mask.SetActive(false);
        __btn_submit.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides every tab slot, then shows one per LotlabelVo entry in dictionary enumeration order.
    /// This needs __go_label to have at least as many slots as there are entries. The first key
    /// becomes the initial focus.
    /// </summary>
    void init () {
        __go_loading.SetActive(false);
        for (int i = 0; i < __go_label.Length; i++) {
            __go_label[i].SetActive(false);
        }

        int index = 0;
        foreach (int key in libs.core.BaseEntity<entity.LotlabelVo>.list.Keys) {
            var vo = libs.core.BaseEntity<entity.LotlabelVo>.list[key];
            __go_label[index].SetActive(true);
            // The key string bound here is parsed back into a label id by evt_select_lable.
            Util.o(__go_label[index].GetComponent<Button>()).press(evt_select_lable, key.ToString());
            Text lblText = __go_label[index].transform.FindChild("txt").GetComponent<Text>();
            lblText.text = vo.name;

            if (index == 0) {
                focusId = key;
            }
            index ++;
        }

        display(focusId);
    }

    /// <summary>
    /// Switches the focus, refreshes the timer and luck, sets the single and ten-draw prices and
    /// icons, then rebuilds the prize list.
    /// </summary>
    void display (int showId) {
        focusId = showId;
        update();
        __txt_price1.text = Conf.lotlabel(focusId).price.ToString();
        __txt_price2.text = Conf.lotlabel(focusId).numPrice.ToString();

        __img_price1.setName(Tools.getPriceIcon(Conf.lotlabel(focusId).priceType));
        __img_price2.setName(Tools.getPriceIcon(Conf.lotlabel(focusId).numPriceType));

        // Cleared before the old children are destroyed, so Update stops checking those cards.
        elemList.Clear();

        for (int i = 0; i < __go_content.transform.childCount; i++ ) {
            Destroy(__go_content.transform.GetChild(i).gameObject);
        }

        // Collects only the prizes whose labelId matches the shown label.
        Dictionary<int, entity.LotteryVo> data = new Dictionary<int, entity.LotteryVo>();
        foreach (int key in libs.core.BaseEntity<entity.LotteryVo>.list.Keys) {
            entity.LotteryVo vo = libs.core.BaseEntity<entity.LotteryVo>.list[key];
            if (vo.labelId == showId) {
                data.Add(key, vo);
            }
        }

        Debug.Log("data.Count: " + data.Count);

        float width = __go_item.GetComponent<RectTransform>().rect.width;

        // The content width is the item width times the prize count, and cards are placed left to
        // right at width*index. For example, 5 prizes of width 200 give a content width of 1000
        // with cards at x 0, 200, 400, 600 and 800.
        __go_content.GetComponent<RectTransform>().sizeDelta = new Vector2(width * data.Count, 0);

        int index = 0;
        foreach (int key in data.Keys) {
            // Clones the template, names the clone after its prize key and fills it through
            // LotteryItem.setData.
            GameObject go = Instantiate(__go_item) as GameObject;
            go.name = key.ToString();
            go.GetComponent<LotteryItem>().setData(key);
            go.transform.SetParent(__go_content.transform);
            go.transform.localPosition = new Vector3(width * index, 0, 0);
            go.transform.localScale = __go_item.transform.localScale;
            index ++;

            elemList.Add(go);
        }

        __go_loading.SetActive(false);
        __go_content.SetActive(true);
    }

    /// <summary>
    /// Checks the balance for the chosen draw: type 2 against diamond, 3 against gold and 4 against
    /// good, each showing an insufficient-balance tip and returning early. Other price types pass
    /// without a check. Any num other than 1 or 10 leaves type and value at 0.
    /// </summary>
    void begin (int labelId, int num) {
        if (num == 1) {
            if (Conf.lotlabel(focusId).priceType == 2 && UserData.instance.diamond < Conf.lotlabel(focusId).price) {
                UIDialog.instance.tips("您的钻石不足哟。");
                return;
            } else if (Conf.lotlabel(focusId).priceType == 3 && UserData.instance.gold < Conf.lotlabel(focusId).price) {
                UIDialog.instance.tips("您的金币不足哟。");
                return;
            } else if (Conf.lotlabel(focusId).priceType == 4 && UserData.instance.good < Conf.lotlabel(focusId).price) {
                UIDialog.instance.tips("您的赞数不足哟。");
                return;
            }
        } else if (num == 10) {
            if (Conf.lotlabel(focusId).numPriceType == 2 && UserData.instance.diamond < Conf.lotlabel(focusId).numPrice) {
                UIDialog.instance.tips("您的钻石不足哟。");
                return;
            } else if (Conf.lotlabel(focusId).numPriceType == 3 && UserData.instance.gold < Conf.lotlabel(focusId).numPrice) {
                UIDialog.instance.tips("您的金币不足哟。");
                return;
            } else if (Conf.lotlabel(focusId).numPriceType == 4 && UserData.instance.good < Conf.lotlabel(focusId).numPrice) {
                UIDialog.instance.tips("您的赞数不足哟。");
                return;
            }
        }

        int type = 0;
        int value = 0;

        if (num == 1) {
            type = Conf.lotlabel(focusId).priceType;
            value = Conf.lotlabel(focusId).price;
        } else if (num == 10) {
            type = Conf.lotlabel(focusId).numPriceType;
            value = Conf.lotlabel(focusId).numPrice;
        }

        // Everything after this runs only when consume reports success. Prizes are filtered by
        // labelId, while luck and bind use focusId; evt_submit passes focusId, so both refer to
        // the same label.
        UserData.instance.consume(type, value, (status) => {
            if (status) {
                Dictionary<int, int> tmp = new Dictionary<int, int>();
                int total = 0;
                foreach (int key in libs.core.BaseEntity<entity.LotteryVo>.list.Keys) {
                    var vo = libs.core.BaseEntity<entity.LotteryVo>.list[key];
                    if (vo.labelId == labelId) {
                        tmp.Add(key, vo.odds);
                        total += vo.odds;
                    }
                }

                // The odds of the matching prizes are passed to Util.rands as a weight map
                // together with the draw count. The returned res holds prize keys.
                List<int> res = Util.rands(tmp, num, true);

                int len = res.Count;

                bool bind = false;
                // Each drawn prize adds its luckodds to the label's luck. When luck reaches
                // luckTotal, luckTotal is subtracted and the bind prize is flagged if it was not
                // already drawn. For example, with luckTotal 100, luck 95 and luckodds 10, luck
                // becomes 105, wraps to 5, and bind is set. A label with no entry yet starts from
                // the first prize's luckodds.
                for (int i = 0; i < len; i++) {
                    if (UserData.instance.lotteryLuck.ContainsKey(focusId)) {
                        UserData.instance.lotteryLuck[focusId] += libs.core.BaseEntity<entity.LotteryVo>.list[res[i]].luckodds;
                        if (UserData.instance.lotteryLuck[focusId] >= Conf.lotlabel(focusId).luckTotal) {
                            UserData.instance.lotteryLuck[focusId] -= Conf.lotlabel(focusId).luckTotal;

                            if (!(res.Contains(Conf.lotlabel(focusId).bind))) {
                                bind = true;
                            }
                        }
                    } else {
                        UserData.instance.lotteryLuck.Add(focusId, libs.core.BaseEntity<entity.LotteryVo>.list[res[i]].luckodds);
                    }
                }

                // Appends the bind prize and drops the first result, so the result count stays
                // equal to len.
                if (bind) {
                    res.Add(Conf.lotlabel(focusId).bind);
                    res.RemoveAt(0);
                }

                // A single draw grows one card from 0.1 scale at the center. The close button
                // appears once that tween ends.
                if (len == 1) {
                    GameObject go = Instantiate(__go_rewitem) as GameObject;
                    go.SetActive(true);
                    go.transform.SetParent(__tran_content);
                    go.transform.localScale = new Vector3(0.1f, 0.1f, 0);
                    go.transform.localPosition = new Vector3(0, 0, -1);
                    go.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack).OnComplete(() => {
                        Sound.instance.Play("ButtonOff");
                        __btn_submit.gameObject.SetActive(true);
                    });

                    var vo = Conf.lottery(res[0]);
                    Image img = go.GetComponent<Image>();
                    Text num_txt = go.transform.FindChild("Num").GetComponent<Text>();
                    num_txt.text = "x" + vo.itemNum;
                    Text name_txt = go.transform.FindChild("Name").GetComponent<Text>();
                    name_txt.text = vo.itemName;
                    img.setName(getIcon(vo), 120);

                    dust.Add(go);
                } else {
                    // Each card starts at (0,200) with scale 0 and moves to pos[i], delayed 0.3s
                    // per index: card 3 starts at 0.9s and lands at 1.4s. Every tween has the same
                    // duration, so the last card finishes last, and only its completion reveals
                    // the close button.
                    for (int i = 0; i < len; i++) {
                        GameObject go = Instantiate(__go_rewitem) as GameObject;
                        go.SetActive(true);
                        go.transform.SetParent(__tran_content);
                        go.transform.localScale = new Vector3(0, 0, 0);
                        go.transform.localPosition = new Vector3(0, 200, 0);
                        go.transform.DOLocalMove(pos[i], 0.5f).SetDelay(i * 0.3f);
                        
                        if (i == len-1) {
                            go.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack).SetDelay(i * 0.3f).OnComplete(() => {
                                Sound.instance.Play("ButtonOff");
                                __btn_submit.gameObject.SetActive(true);
                            });
                        } else {
                            go.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack).SetDelay(i * 0.3f).OnComplete(() => {
                                Sound.instance.Play("ButtonOff");
                            });
                        }

                        var vo = Conf.lottery(res[i]);
                        Image img = go.GetComponent<Image>();
                        Text num_txt = go.transform.FindChild("Num").GetComponent<Text>();
                        num_txt.text = "x" + vo.itemNum;
                        Text name_txt = go.transform.FindChild("Name").GetComponent<Text>();
                        name_txt.text = vo.itemName;
                        img.setName(getIcon(vo), 120);

                        dust.Add(go);
                    }
                }

                // Grants each result by typeId: 8 and 6 add items, 7 adds a boat, 5 a role, 4 good
                // and 3 gold. Other type ids fall through with no grant in this loop.
                for (int i = 0; i < len; i++) {
                    entity.LotteryVo vo = Conf.lottery(res[i]);

                    if (vo.typeId == 8) {
                        UserData.instance.addItem(vo.itemId, vo.itemNum);
                    } else if (vo.typeId == 7) {
                        UIBoat.instance.addBoat(vo.itemId);
                    } else if (vo.typeId == 6) {
                        UserData.instance.addItem(vo.itemId, vo.itemNum);
                    } else if (vo.typeId == 5) {
                        UserData.instance.addRole(vo.itemId);
                    } else if (vo.typeId == 4) {
                        UserData.instance.addGood(vo.itemNum);
                    } else if (vo.typeId == 3) {
                        UserData.instance.addGold(vo.itemNum);
                    }
                }
                
                // Hides the template, shows the mask behind the results, and refreshes the status
                // bar and this dialog's luck and timer.
                __go_rewitem.SetActive(false);
                __go_mask.SetActive(true);
                UIStatus.instance.update();
                update();
            }
        });
    }

    /// <summary>
    /// Maps a prize to an icon name. Types 2 and 3 use fixed icons, and 5, 6, 7 and 8 read the
    /// role, item or boat config. Any other type returns an empty string.
    /// </summary>
    public string getIcon (entity.LotteryVo vo) {
        string icon = string.Empty;

        switch(vo.typeId) {
            case 2:
                icon = "Icon_diamond";
                break;
            case 3:
                icon = "Icon_gold";
                break;
            case 5:
                icon = Conf.role(vo.itemId).icon;
                break;
            case 6:
                icon = Conf.item(vo.itemId).icon;
                break;
            case 7:
                icon = Conf.boat(vo.itemId).iconphoto;
                break;
            case 8:
                icon = Conf.item(vo.itemId).icon;
                break;
        }

        return icon;
    }
}
