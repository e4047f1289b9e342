/*
 * Fills one VIP explanation card with the level title and one row per line of that level's
 * description.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using libs.FileMgr;

public class PayExItem : MonoBehaviour
{

    public Text __txt_name;
    public GameObject[] __go_rows;

    public void setData(int id)
    {
        //vip数据
        __txt_name.text = "vip" + Conf.vip(id).level;
        for (int i = 0; i < __go_rows.Length; i++)
        {
            __go_rows[i].SetActive(false);
        }
        // All rows are hidden, then one is shown per description line, so a description must not
        // have more lines than __go_rows.
        string[] tmp = Conf.vip(id).desc.Split('\n');
        for (int i = 0; i < tmp.Length; i++)
        {
            __go_rows[i].SetActive(true);
            Text txt = __go_rows[i].transform.FindChild("Price1").GetComponent<Text>();
            txt.text = tmp[i];
            if (id > 1 && i == 0)
            {
                // Unity clamps colour components above 1, so this renders red, for the first line
                // of every level above 1.
                txt.color = new Color(255, 0, 0, 1);
            }
        }
    }
}
