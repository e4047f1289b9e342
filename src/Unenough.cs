/*
 * Dialog shown when items are missing, given a mode and a map from item id to required count. Mode
 * 1 only tells where the first missing item is produced. Other modes list every item with its
 * diamond price and let the player buy them. After a successful purchase the items are added, and
 * modes 2 and 3 then resume factory work or update the store counts.
 */
using UnityEngine;
using UnityEngine.UI;
using libs.util;
using LitJson;
using System.Collections.Generic;
using entity;
using common;

public class Unenough : UIDialogBase
{
    public GameObject __go_mode1;//普通模式
    public Image __img_m1_icon;
    public Text __txt_m1_name;
    public Text __txt_m1_tips;
    public Text __txt_m1_nums;

    public GameObject __go_mode2;//集市
    public GameObject[] __go_items;
    public Text __txt_m2_price;
    public Button __btn_submit;

    /// <summary>
    /// Maps item id to missing count; it is kept from setData for evt_submit.
    /// </summary>
    private Dictionary<int, int> ids;
    /// <summary>
    /// Total diamond cost. It is summed only outside mode 1; in mode 1 it stays 0.
    /// </summary>
    private int price;
    private int mode;
    public static Unenough instance = null;
    void Awake()
    {
        instance = this;
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_UNENOUGH");
        Util.o(__btn_submit).press(evt_submit);
    }
    //========================================================
    //外部设置
    //========================================================
    public void setData(int _mode,Dictionary<int,int> _ids)
    {
        ids = _ids;
        mode = _mode;
        price = 0;
        if(mode==1)
        {
            __go_mode1.SetActive(true);
            __go_mode2.SetActive(false);

            // Only the first key is shown, since the loop breaks after one pass.
            foreach (int itemId in ids.Keys)
            {
                ItemVo vo = Conf.item(itemId);
                //在建筑物中找到要显示的建筑物
                Dictionary<int, BuildVo> build_map = BuildVo.list;
                string buildName = string.Empty;
                // Picks the first building that has the item in any of its eight itemId slots; if
                // none matches, buildName stays empty.
                foreach (int key in build_map.Keys)
                {
                    if (build_map[key].itemId1 == itemId || build_map[key].itemId2 == itemId || build_map[key].itemId3 == itemId || build_map[key].itemId4 == itemId||
                        build_map[key].itemId5 == itemId || build_map[key].itemId6 == itemId || build_map[key].itemId7 == itemId || build_map[key].itemId8 == itemId)
                    {
                        buildName = build_map[key].name;
                        break;
                    }
                }

                Atlas.setName(__img_m1_icon, vo.icon, 120f);
                __txt_m1_name.text = string.Format("缺少<color=#990000>{0}</color>", vo.name);
                __txt_m1_nums.text = "x" + ids[itemId];
                __txt_m1_tips.text = string.Format("<color=#990000>{0}</color>可以在<color=#990000>{1}</color>获得", vo.name, buildName);
                break;
            }
        }
        else
        {
            __go_mode2.SetActive(true);
            __go_mode1.SetActive(false);
            //init....
            for (int i = 0; i < __go_items.Length; i++)
            {
                __go_items[i].SetActive(false);
            }

            // Each entry takes the next slot in __go_items, in key order. price adds diamond times
            // count, so 5 × 2 plus 3 × 1 gives 13.
            int cst = 0;
            foreach (int key in ids.Keys)
            {
                __go_items[cst].SetActive(true);
                ItemVo vo = Conf.item(key);
                price +=  vo.diamond*ids[key];
                Image img = __go_items[cst].transform.FindChild("ItemIcon").GetComponent<Image>();
                Atlas.setName(img, vo.icon, 70f);

                Text txtname = __go_items[cst].transform.FindChild("ItemName").GetComponent<Text>();
                txtname.text = vo.name + "<color=#990000>x" + ids[key] + "</color>";
                cst++;
            }
            __txt_m2_price.text = price.ToString();
        }
    }
    //========================================================
    //事件处理
    //========================================================
    private void evt_submit(GameObject go, string args)
    {
        // Diamonds are checked locally before consume is asked to charge price.
        if(UserData.instance.diamond<price)
        {
            UIDialog.instance.tips("您的钻石不足哟。");
            return;
        }
        UserData.instance.consume(2, price, delegate(bool status) {
            // Items are granted and the follow-up actions run only when consume reports success;
            // on failure the dialog stays open.
            if (status) {
                foreach (int key in ids.Keys)
                {
                    UserData.instance.addItem(key, ids[key]); 
                }
                UIDialog.instance.hide("UI_DIALOG_UNENOUGH");
                if (mode == 2) {
                    Factory.instance.evt_doWork(null, null);
                } else if (mode == 3) {
                    foreach (int key in this.ids.Keys)
                    {
                        MasterStore.instance.updateHaveNum(key, this.ids[key]);
                    }
                }
            }
        });
    }
}
