/*
 * Shows a reward dialog: each key of a JSON object fills the next item slot with a name, amount
 * and icon, and some rewards are also applied to UserData. Awake must run first so instance is set
 * and both buttons close the dialog; setData then hides every slot and fills them in key order.
 */
using DG.Tweening;
using entity;
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Reward : UIDialogBase
{
    public GameObject[] __go_item;
    public Button __btn_submit;
    public Image __img_title;

    /// <summary>
    /// Set in Awake to the last awakened dialog; null until then.
    /// </summary>
    public static Reward instance = null;

    void Awake()
    {
        instance = this;
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_REWARD");
        Util.o(__btn_submit).press(evt_hide_dialog, "UI_DIALOG_REWARD");
    }

    public void setData(JsonData data)
    {
        setData(data, false);
    }

    /// <summary>
    /// put controls only the exp, gold and item grants; the diamond reload and role grant happen
    /// regardless, and boat is only displayed.
    /// </summary>
    public void setData(JsonData data, bool put)
    {
        // Hiding every slot first stops slots left over from a larger earlier reward from staying
        // visible.
        foreach (var item in __go_item)
        {
            item.SetActive(false);
        }
        __img_title.transform.DOShakeScale(0.5f, 1, 10, 90);
        // num indexes __go_item directly, so data must hold no more keys than there are slots; an
        // unrecognised key still activates and uses up a slot without filling it.
        int num = 0;
        foreach (string key in data.Inst_Object.Keys)
        {
            __go_item[num].SetActive(true);
            Image icon = __go_item[num].transform.FindChild("icon").GetComponent<Image>();
            Text snum = __go_item[num].transform.FindChild("num").GetComponent<Text>();
            Text sname = __go_item[num].transform.FindChild("name").GetComponent<Text>();
            if (key.Equals("exp"))
            {
                sname.text = "经验";
                snum.text = data[key].ToString();
                common.Atlas.setName(icon, "Icon_Exp", 80);
                if (put)
                {
                    // The amount is parsed back from the shown text, so a value of 120 yields
                    // addExp(120).
                    UserData.instance.addExp(int.Parse(snum.text));
                }
            }
            else if (key.Equals("gold"))
            {
                sname.text = "金币";
                snum.text = data[key].ToString();
                common.Atlas.setName(icon, "Icon_Gold", 80);
                if (put)
                {
                    UserData.instance.addGold(int.Parse(snum.text));
                }
            }
            else if (key.Equals("diamond"))
            {
                sname.text = "钻石";
                snum.text = data[key].ToString();
                common.Atlas.setName(icon, "Icon_Diamonds", 80);
                UserData.instance.reloadDiamond();
            }
            else if (key.Equals("role"))
            {
                RoleVo role = Conf.role(int.Parse(data[key].ToString()));
                sname.text = role.name;
                snum.text = "1";
                common.Atlas.setName(icon, role.icon, 100);
                // The role id is parsed a second time here, once for the config lookup and once to
                // add the role.
                UserData.instance.addRole(int.Parse(data[key].ToString()));
            }
            else if (key.Equals("boat"))
            {
                BoatVo boat = Conf.boat(int.Parse(data[key].ToString()));
                sname.text = boat.name;
                snum.text = "1";
                common.Atlas.setName(icon, boat.iconphoto, 100);
            }
            else if (key.Equals("item"))
            {
                ItemVo item = Conf.item(int.Parse(data[key].ToString()));
                sname.text = item.name;
                snum.text = "1";
                common.Atlas.setName(icon, item.icon, 80);
                if (put)
                {
                    UserData.instance.addItem(item.id, 1);
                }
            }
            num++;
        }
    }
}
