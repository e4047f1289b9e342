/*
 * Confirms a purchase from either the store or the market, with a quantity the player can step by
 * tapping or holding the add and reduce buttons. One of the two setData overloads must be called
 * first. It picks the mode (BuyType 1 for a store entry, 2 for a market listing), fills price,
 * priceType and the quantity cap, and chooses the item or role panel. Update repeats the quantity
 * change while a button is held. evt_submit checks the balance and dispatches by mode and store
 * type, and it closes the dialog only from a success callback.
 */
using dialog;
using DG.Tweening;
using entity;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuyConfirm : UIDialogBase {
    public Image __img_icon;
    public Text __txt_price;
    public Text __txt_name;
    public Text __txt_num;
    public Button __btn_add;
    public Button __btn_reduce;
    public Button __btn_submit;
    public GameObject __go_item;
    public GameObject __go_role;
    public Text __txt_rolePrice;
    public Image __img_roleIcon;
    public GameObject __lbl_nickname;
    public Text __txt_nickname;
    int itemId;
    int itemNum;
    int price;
    int priceType;
    int storeId;

    /// <summary>
    /// Upper bound for itemNum. The store setData sets 3 for store type 3 and 99 otherwise, and the
    /// market setData takes it from the caller.
    /// </summary>
    int total = 99;

    bool add;
    bool reduce;

    /// <summary>
    /// Hold-to-repeat timer: updateDelay gathers frame time, and a repeat fires once it passes
    /// step, which shrinks while the button is held.
    /// </summary>
    float updateDelay;
    float step = 0.3f;

    /// <summary>
    /// 1 means a store entry set by setData(storeId), 2 a market listing set by the five-argument
    /// setData.
    /// </summary>
    int BuyType = 1;

    int mid;

    public static BuyConfirm instance = null;
    void Awake() {
        instance = this;
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_BUY_CONFIRM");
        Util.o(__btn_submit).press(evt_submit);

        // Pressing changes the count once right away, clamped to total, then arms the repeat in
        // Update with a fresh 0.3 s interval; release only disarms it.
        EventTriggerListener.Get(__btn_add.gameObject).onDown = (go) => {
            itemNum = itemNum >= total ? total : itemNum + 1;
            add = true;
            updateDelay = 0;
            step = 0.3f;
        };

        EventTriggerListener.Get(__btn_add.gameObject).onUp = (go) => {
            add = false;
            updateDelay = 0;
            step = 0.3f;
        };

        EventTriggerListener.Get(__btn_reduce.gameObject).onDown = (go) => {
            itemNum = itemNum <= 1 ? 1 : itemNum - 1;
            reduce = true;
            updateDelay = 0;
            step = 0.3f;
        };

        EventTriggerListener.Get(__btn_reduce.gameObject).onUp = (go) => {
            reduce = false;
            updateDelay = 0;
            step = 0.3f;
        };
    }

    /// <summary>
    /// Every failing check shows a tip and returns before consume, buyItem or Market.buy is called,
    /// so nothing is charged on refusal.
    /// </summary>
    void evt_submit(GameObject go, String args) {
        Sound.instance.Play("ButtonOff");
        Debug.Log("BuyType: " + BuyType + " price: " + price);

        if (BuyType == 1) {
            StoreVo vo = Conf.store(storeId);

            // The guide step runs before the balance checks, so it is reached even when the
            // purchase is then refused.
            Guide.instance.BuyItem();
            // Only the unit price is compared here: priceType 3 against gold, 2 against diamonds.
            // Any other priceType skips this check and goes straight to the purchase call.
            if (priceType == 3) {
                if (UserData.instance.gold < price) {
                    UIDialog.instance.tips("您的金币不足哟。");
                    return;
                }
            } else if (priceType == 2) {
                if (UserData.instance.diamond < price) {
                    UIDialog.instance.tips("您的钻石不足哟。");
                    return;
                }
            }


            // Type 1 buys a role: pay, then Worker.buyRole, then close both the confirm and shop
            // dialogs.
            if (vo.typeId == 1) {
                Debug.Log("price: " + price);
                UserData.instance.consume(priceType, price, (status) => {
                    if (status) {
                        Util.Statistics("_DATA_EYE_ITEM_", "R001|R1|1|" + price + "|" + priceType + "|0");
                        Worker.instance.buyRole();
                        UIDialog.instance.hide("UI_DIALOG_BUY_CONFIRM");
                        UIDialog.instance.hide("UI_DIALOG_SHOP");

                    }
                });
            } else if (vo.typeId == 3) {
                // Type 3 passes the chosen quantity. On success only this dialog closes, and the
                // shop is refreshed through its OnEnable.
                UserData.instance.buyItem(itemId, itemNum, price, priceType, (status) => {
                    if (status) {
                        UIDialog.instance.hide("UI_DIALOG_BUY_CONFIRM");
                        Shop.instance.OnEnable();
                    }
                });
            } else if (vo.typeId == 4) {
                // Only the next main building level can be bought: with master 2 the owned
                // building has static id 6002, so only store item 6003 passes.
                if (vo.itemId != Build.instance.master + 6000 + 1) {
                    UIDialog.instance.tips("请先升级低等级的主建筑。", true);
                    return;
                }


                // The owned main building is looked up before paying, so a missing one stops the
                // purchase without charging.
                string sbid = null;
                foreach (string bid in UserData.instance.BUILD.Keys) {
                    if (UserData.instance.BUILD[bid].staticId == Build.instance.master + 6000) {
                        sbid = bid;
                        break;
                    }
                }
                if (sbid == null) {
                    UIDialog.instance.tips(String.Format("数据异常，请联系客服人员。{0}", 1), true);
                    return;
                }


                UserData.instance.consume(priceType, price, (status) => {

                    if (status) {
                        // After payment the same building is upgraded in place: its static id,
                        // Build.master and the Spine animation name, whose suffix is the new
                        // master level, followed by Reset so the new animation plays.
                        UserData.instance.BUILD[sbid].staticId = vo.itemId;
                        Build.instance.master = vo.itemId - 6000;
                        UserData.instance.BUILD[sbid].go.transform.FindChild("Donghua").GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "z_zhujianzhu" + Build.instance.master;
                        UserData.instance.BUILD[sbid].go.transform.FindChild("Donghua").GetComponent<Spine.Unity.SkeletonAnimation>().Reset();

                        if (Order.instance != null) {
                            Order.instance.orderList();
                        }

                        UIDialog.instance.hide("UI_DIALOG_BUY_CONFIRM");
                        UIDialog.instance.hide("UI_DIALOG_SHOP");
                    }
                });
            } else if (vo.typeId == 6) {
                // Type 6 buys a pet kept in a building of static id Tools.PetInBuildId(itemId). At
                // least one such building must be owned, and at least one of them must hold fewer
                // than 5 pets.
                bool exists = false;
                bool petNoFull = false;
                foreach (string bid in UserData.instance.BUILD.Keys) {
                    if (UserData.instance.BUILD[bid].staticId == Tools.PetInBuildId(vo.itemId)) {
                        exists = true;
                        if (UserData.instance.BUILD[bid].pet.Count < 5) {
                            petNoFull = true;
                        }
                    }
                }

                if (!exists) {
                    UIDialog.instance.tips(String.Format("您还没有购买{0}呢。", Conf.build(Tools.PetInBuildId(vo.itemId)).name));
                    return;
                }

                if (!petNoFull) {
                    UIDialog.instance.tips(String.Format("您拥有{0}的数量已经达到上限。", Conf.role(vo.itemId).name));
                    return;
                }


                UserData.instance.consume(priceType, price, (status) => {
                    if (status) {
                        Util.Statistics("_DATA_EYE_ITEM_", "P" + vo.itemId + "|P1|1|" + price + "|" + priceType + "|0");
                        // The first matching building with room gets the one pet paid for.
                        foreach (string bid in UserData.instance.BUILD.Keys) {
                            if (UserData.instance.BUILD[bid].staticId == Tools.PetInBuildId(vo.itemId)) {
                                exists = true;
                                if (UserData.instance.BUILD[bid].pet.Count < 5) {
                                    UserData.instance.buildCount++;
                                    UserData.instance.BUILD[bid].setPet(UserData.instance.BUILD[bid].pet.Count + 1, UserData.instance.buildCount, 0, 0);
                                    break;
                                }
                            }
                        }
                        UIDialog.instance.hide("UI_DIALOG_BUY_CONFIRM");
                        UIDialog.instance.hide("UI_DIALOG_SHOP");
                    }
                });
            }


        } else if (BuyType == 2) {
            // Market cost is quantity times unit price: 4 units at 20 need 80 gold.
            if (UserData.instance.gold < itemNum * price) {
                UIDialog.instance.tips("您的金币不足哟。");
                return;
            }
            // Market buys are always in gold (setData sets priceType 3), for itemNum units.
            Market.instance.buy(mid, itemNum);
        }


    }

    /// <summary>
    /// Acts only while add or reduce is set. Each frame step drops by 0.01 to a floor near 0.03
    /// while updateDelay grows. At about 60 fps the first repeat comes after about a dozen frames,
    /// and repeats then speed up to every two or three frames.
    /// </summary>
    void Update() {
        if (updateDelay > step) {
            updateDelay = 0;
            if (add) {
                itemNum = itemNum >= total ? total : itemNum + 1;
            }
            if (reduce) {
                itemNum = itemNum <= 1 ? 1 : itemNum - 1;
            }
        }
        if (add || reduce) {
            step = step < 0.03f ? 0.03f : step - 0.01f;
            updateDelay = updateDelay + Time.deltaTime;
            // Labels refresh every frame while a button is held; the price shown is itemNum times
            // the unit price.
            __txt_num.text = itemNum.ToString();
            __txt_price.text = (itemNum * this.price).ToString();
        }
    }

    /// <summary>
    /// Market mode: price is per unit and always paid in gold (priceType 3). The quantity restarts
    /// at 1 and the nickname label is shown.
    /// </summary>
    public void setData(int _mid, int itemId, int _price, int _total, string nickname) {
        BuyType = 2;
        mid = _mid;
        price = _price;
        total = _total;
        priceType = 3;


        __go_item.SetActive(true);
        __go_role.SetActive(false);
        __lbl_nickname.SetActive(true);
        __txt_nickname.text = nickname;

        ItemVo vo = Conf.item(itemId);
        common.Atlas.setName(__img_icon, vo.icon, 150);
        __txt_name.text = vo.name;
        itemNum = 1;
        __txt_num.text = itemNum.ToString();
        __txt_price.text = this.price.ToString();
    }

    /// <summary>
    /// Store mode: reads the store entry, sets the cap and price, resets the quantity to 1 and
    /// picks the panel by store type.
    /// </summary>
    public void setData(int _storeId) {
        BuyType = 1;
        storeId = _storeId;

        __lbl_nickname.SetActive(false);
        __txt_nickname.text = String.Empty;
        StoreVo stVo = Conf.store(storeId);
        if (stVo.typeId == 3) {
            total = 3;
        } else {
            total = 99;
        }

        if (stVo.typeId == 1 || stVo.typeId == 6) {
            // Role and pet prices rise with how many are owned. The lookup key is store id times
            // 100 plus the owned count, with 0 counted as 1, so store id 12 reads entry 1203 with
            // 3 owned and 1201 with none.
            int buildNum = UserData.instance.petNum(stVo.itemId);
            if (buildNum <= 0) {
                buildNum = 1;
            }
            int itemid = stVo.id * 100 + buildNum;
            price = Conf.roleprice(itemid).money;
        } else {
            this.price = stVo.price;
        }
        priceType = stVo.priceType;

        itemId = stVo.itemId;
        itemNum = 1;
        // Types 1, 6 and 4 use the role panel with a single price label. Only type 3 shows the
        // item panel, whose quantity and price labels Update changes.
        if (stVo.typeId == 1 || stVo.typeId == 6) {
            __go_item.SetActive(false);
            __go_role.SetActive(true);
            RoleVo vo = Conf.role(itemId);
            common.Atlas.setName(__img_roleIcon, vo.icon, 150);
            __txt_name.text = vo.name;
            __txt_rolePrice.text = this.price.ToString();
        } else if (stVo.typeId == 4) {
            __go_item.SetActive(false);
            __go_role.SetActive(true);
            BuildVo vo = Conf.build(itemId);
            common.Atlas.setName(__img_roleIcon, vo.icon, 150);
            __txt_name.text = vo.name;
            __txt_rolePrice.text = this.price.ToString();
        } else if (stVo.typeId == 3) {
            __go_item.SetActive(true);
            __go_role.SetActive(false);
            ItemVo vo = Conf.item(itemId);
            common.Atlas.setName(__img_icon, vo.icon, 100);
            __txt_name.text = vo.name;
            __txt_num.text = itemNum.ToString();
            __txt_price.text = this.price.ToString();
        }

        // Called last, after the panel has been filled.
        Guide.instance.BuyItemConfirm();
    }
}
