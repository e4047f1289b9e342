/*
 * Fills the order panel for one entry of UserData.ORDER. It records the index and orderId, then
 * rebuilds the per-item lookups from the order's item list: haveNum text, sellNum needed count and
 * questionDict marker. It shows one have slot and one sell slot per item, stars up to data.star,
 * and the rewards, then reskins the buyer.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public partial class MasterStore
{
    /// <summary>
    /// 显示第 index 个订单：拥有数量、需要数量、星星和奖励
    /// </summary>
    public void refresh(int index)
    {
        this.index = index;
        OrderRole data = UserData.instance.ORDER[index];
        orderId = data.orderId;
        // These lookups are keyed by item id and cleared first, so entries from the previously
        // shown order do not remain.
        memory.Clear();
        haveNum.Clear();
        sellNum.Clear();
        questionDict.Clear();
        __go_gold.SetActive(false);
        __go_money.SetActive(false);
        JsonData item = data.item;
        for (int i = 0; i < __have_item.Length; i++)
        {
            // The loop runs over __have_item, so items beyond its length are not shown, and
            // __sell_item must be at least as long.
            __have_item[i].SetActive(i < item.Count);
            __sell_item[i].SetActive(i < item.Count);
            if (i >= item.Count)
            {
                continue;
            }
            int itemId = int.Parse(item[i]["itemId"].ToString());
            int num = int.Parse(item[i]["num"].ToString());
            //拥有
            common.Atlas.setName(__have_item[i].transform.FindChild("icon").GetComponent<Image>(), Conf.item(itemId).icon, 80);
            haveNum[itemId] = __have_item[i].transform.FindChild("num").GetComponent<Text>();
            haveNum[itemId].text = UserData.instance.itemNum(itemId).ToString();
            sellNum[itemId] = num;
            // The "?" shows while stock is short and opens the bag dialog for that item.
            questionDict[itemId] = __have_item[i].transform.FindChild("question").gameObject;
            questionDict[itemId].SetActive(UserData.instance.itemNum(itemId) < num);
            // The lambda captures this iteration's itemId, so each marker opens its own item, and
            // the assignment replaces the handler from an earlier refresh.
            EventTriggerListener.Get(questionDict[itemId]).onClick = go => evt_question(itemId);
            //出售
            common.Atlas.setName(__sell_item[i].transform.FindChild("icon").GetComponent<Image>(), Conf.item(itemId).icon, 60);
            Text num_txt = __sell_item[i].transform.FindChild("num").GetComponent<Text>();
            num_txt.text = num.ToString();
            // A reused sell slot is reset: its count is shown again and the complete and basket
            // marks are hidden.
            num_txt.enabled = true;
            __sell_item[i].transform.FindChild("complete").gameObject.SetActive(false);
            __sell_item[i].transform.FindChild("basket").gameObject.SetActive(false);
            __sell_item[i].transform.FindChild("basketVal").gameObject.SetActive(false);
        }
        for (int i = 0; i < __go_star.Length; i++)
        {
            // For example, star 2 shows slots 0 and 1 and hides the rest.
            __go_star[i].SetActive(i < data.star);
        }
        // The amounts shown are the ones sellItem will credit.
        __txt_gold.text = UserData.instance.buffer(3, data.gold).ToString();
        __txt_exp.text = UserData.instance.buffer(4, data.exp).ToString();
        __sk_buyer.transform.localRotation = new Quaternion(0, 0, 0, 1);
        // For example, style 3 selects skin xfz_3, which takes effect through the Reset call
        // below.
        __sk_buyer.initialSkinName = "xfz_" + data.style;
        __sk_buyer.Reset();
    }
}
