/*
 * Confirmation dialog for spending gold either on the bridge (area "e") or on opening a plot.
 * setData records the target and shows the price. evt_submit re-checks gold, deducts it, updates
 * the bridge status or the matching obstruct entry, then closes the dialog and refreshes Adorn.
 * Prices come from Conf.roleprice, keyed 900 for the bridge and 700 plus openCount for land.
 */
using UnityEngine;
using UnityEngine.UI;
using libs.util;
using LitJson;

public class TipsExtend : UIDialogBase
{
    public GameObject __go_board;
    public GameObject __go_bridge;
    public Button __btn_submit;
    public Text __txt_tips;
    private string area;
    private int pos;
    public static TipsExtend instance = null;
    void Awake()
    {
        instance = this;
        Util.o(__btn_close).press(evt_hide_dialog, "UI_DIALOG_TIPS_EXTEND");
        Util.o(__btn_submit).press(evt_submit);
    }
    /// <summary>
    /// obstruct entries are '|'-separated strings. The count starts at 1 and adds one for each
    /// entry whose fourth field is non-zero. For example, entries "a|1|3|500|2" and "b|2|1|0|1"
    /// give 2, so the next plot costs roleprice(702).
    /// </summary>
    private int openCount()
    {
        int cst = 1;
        for (int i = 0; i < UserData.instance.obstruct.Count; i++)
        {
            string[] info = UserData.instance.obstruct[i].ToString().Split('|');
            if(int.Parse(info[3])!=0)
            {
                cst++;
            }
        }
        return cst;
    }
    //========================================================
    //外部设置
    //========================================================
    public void setData(string _area,int _pos)
    {
        // area and pos are kept for evt_submit, so this call must come before the submit button is
        // pressed.
        area = _area;
        pos = _pos;
        __go_board.SetActive(false);
        __go_bridge.SetActive(false);
        string textStr = string.Empty;
        if(area.Equals("e"))//修建桥标识
        {
            __go_bridge.SetActive(true);
            textStr = string.Format("你确定使用<color=#990000>{0}金币</color>修复这个桥吗？", Conf.roleprice(900).money);
        }
        else
        {
            __go_board.SetActive(true);
            textStr = string.Format("你确定使用<color=#990000>{0}金币</color>开垦这片荒地吗？", Conf.roleprice(700 + openCount()).money);
        }
        __txt_tips.text = textStr;
    }
    //========================================================
    //事件处理
    //========================================================
    private void evt_submit(GameObject go, string args)
    {
        Sound.instance.Play("ButtonOn");
        if(area.Equals("e"))//修建桥
        {
            int price = Conf.roleprice(900).money;
            if (UserData.instance.gold < price)
            {
                UIDialog.instance.tips("您的金币不足哟。");
                return;
            }
            UserData.instance.addGold(price * -1);
            UserData.instance.bridge["status"] = 2;//修复中

            //update view...
            Adorn.instance.openBridge();
        }
        else//开垦农田
        {
            if (UserData.instance.gold < Conf.roleprice(700 + openCount()).money)
            {
                UIDialog.instance.tips("您的金币不足哟。");
                return;
            }
            UserData.instance.addGold(Conf.roleprice(700 + openCount()).money * -1);
            //修改状态
            for (int i = 0; i < UserData.instance.obstruct.Count; i++)
            {
                string[] info = UserData.instance.obstruct[i].ToString().Split('|');
                // The matching entry has the same area and position and a third field of 1. That
                // field becomes "3", the current time becomes the fourth field, and openCount,
                // evaluated before the entry is rewritten, is appended as a fifth field. Only the
                // first match changes.
                if (info[0].Equals(area) && int.Parse(info[1]) == pos && int.Parse(info[2]) == 1)
                {
                    info[2] = "3";
                    info[3] = Util.dt2time().ToString();
                    UserData.instance.obstruct[i] = info[0] + "|" + info[1] + "|" + info[2] + "|" + info[3] + "|" + openCount().ToString();
                    break;
                }
            }
        }
        //关闭对话框
        UIDialog.instance.hide("UI_DIALOG_TIPS_EXTEND");

        // This runs only after a successful purchase; the early returns on low gold leave the
        // dialog open.
        Adorn.instance.refresh();
    }
}
