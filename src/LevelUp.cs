/*
 * The level-up dialog: setData shows the new level, lists what that level unlocks and grants its
 * rewards. The unlocks come from the LevelVo returned by Conf.level: up to two buildings and three
 * items, each used only when its id is positive. They fill a fixed row of five slots. The gold, a
 * diamond reload and any reward strings are applied each time setData runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using libs.entity;
using entity;

public class LevelUp : UIDialogBase {
	public static LevelUp instance = null;

    public RectTransform __rect_content;
    public GameObject[] __go_item;
    public Text __txt_title;
    public Text __txt_tips;
    public Image __img_title;

    /// <summary>
    /// Name and icon pairs for the unlocks, in the order build1, build2, item1, item2, item3;
    /// cleared on each setData.
    /// </summary>
    List<KeyValuePair<string, string>> dict = new List<KeyValuePair<string,string>>();

    void Awake()
    {
        instance = this;
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_LEVELUP");
    }

    public void setData(int level)
    {
        UIDialog.instance.hide("UI_DIALOG_TASK");
        __txt_title.text = string.Format("恭喜你等级提升到{0}!", level);
		__txt_tips.text = string.Format("{0}级开启新功能", level);
        LevelVo vo = Conf.level(level);
        
        // A DOTween shake of the title's scale: 1.5 seconds, strength 1, vibrato 10, randomness
        // 90.
        __img_title.transform.DOShakeScale(1.5f,1f, 10, 90);

        dict.Clear();
        if (vo.build1 > 0)
        {
            dict.Add(new KeyValuePair<string,string>(Conf.build(vo.build1).name, Conf.build(vo.build1).icon));
        }
        if (vo.build2 > 0)
        {
            dict.Add(new KeyValuePair<string,string>(Conf.build(vo.build2).name, Conf.build(vo.build2).icon));
        }
        if (vo.item1 > 0)
        {
            dict.Add(new KeyValuePair<string,string>(Conf.item(vo.item1).name, Conf.item(vo.item1).icon));
        }
        if (vo.item2 > 0)
        {
            dict.Add(new KeyValuePair<string,string>(Conf.item(vo.item2).name, Conf.item(vo.item2).icon));
        }
        if (vo.item3 > 0)
        {
            dict.Add(new KeyValuePair<string,string>(Conf.item(vo.item3).name, Conf.item(vo.item3).icon));
        }

        // The content area is 160 pixels wide per unlock, so three unlocks give a width of 480.
        __rect_content.sizeDelta = new Vector2(160 * dict.Count, 200f);

        // The loop always walks five slots, so __go_item has to hold at least five objects. Slots
        // past the unlock count are hidden.
        for (int i = 0; i < 5; i++)
        {
            if (i < dict.Count)
            {
                __go_item[i].SetActive(true);
                Image img = __go_item[i].transform.FindChild("icon").GetComponent<Image>();
                Text txt = __go_item[i].transform.FindChild("name").GetComponent<Text>();
                common.Atlas.setName(img, dict[i].Value, 70f);
                txt.text = dict[i].Key;
            }
            else
            {
                __go_item[i].SetActive(false);
            }
        }
        
        UserData.instance.addGold(vo.gold);
        UserData.instance.reloadDiamond();

        if (vo.reward != null)
        {
            for (int i = 0; i < vo.reward.Length; i++)
            {
                // Each reward reads as id x count: "1001x3" splits into staticId 1001 and num 3. A
                // missing part or a non-number throws.
                string[] reward = vo.reward[i].ToString().Split('x');
                int staticId = System.Int32.Parse(reward[0]);
                int num = System.Int32.Parse(reward[1]);
                UserData.instance.addItem(staticId, num);
            }
        }
    }


}
