/*
 * Runs the storage-extension dialog, which spends five fixed materials to raise the storage
 * capacity by one step. On each enable it shows the current and next capacity, then each
 * material's have/need count or the diamond price of its shortfall, and it clears fulfil when any
 * material is short. A material press opens the Tips dialog in type 4, and on success Tips calls
 * call_do_buy, which adds the items and runs OnEnable again to redraw. evt_extend works only while
 * fulfil holds, then raises PACK_EXTEND and deducts the materials.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using common;
using entity;


public class StorageExtend : UIDialogBase
{
	public GameObject[] __go_items;
	public Text __txt_now;
	public Text __txt_next;
	public Button __btn_extend;

	private List<int> iconList = new List<int>();
	/// <summary>
	/// True only if the last OnEnable found every material at or above the amount needed.
	/// </summary>
	private bool fulfil = true;

	public static StorageExtend instance = null;

	void Awake()
	{
		instance = this;
		Util.o(__btn_close).press (evt_hide_dialog, "UI_DIALOG_STORAGE_EXTEND");
		Util.o (__btn_extend).press (evt_extend);

		// Material ids in a fixed order that matches __go_items by index; the loops below read
		// five slots.
		iconList.Add (3001);
		iconList.Add (3002);
		iconList.Add (3003);
		iconList.Add (3004);
		iconList.Add (3005);

		for(int i = 0; i < 5; i++){
			Button item = __go_items[i].GetComponent<Button>();
			Util.o(item).press(evt_buy_stuff, iconList[i].ToString());
		}
	}

	void OnEnable() 
	{
		fulfil = true;
		// Capacity is PACK_EXTEND × EXTEND_STEP + PACK_TOTAL, and the next value uses PACK_EXTEND
		// + 1. Each material needs PACK_EXTEND + 1 units, so after 2 extensions it needs 3.
		__txt_now.text = "当前容量：" + (UserData.instance.PACK_EXTEND * Storage.EXTEND_STEP + UserData.instance.PACK_TOTAL);
		__txt_next.text = "扩充后容量：" + ((UserData.instance.PACK_EXTEND + 1) * Storage.EXTEND_STEP + UserData.instance.PACK_TOTAL);
		for(int i = 0; i < 5; i++){
			Image icon = __go_items[i].transform.FindChild ("Icon").GetComponent<Image>();
			Text num = __go_items[i].transform.FindChild ("Num").GetComponent<Text>();
			GameObject full = __go_items[i].transform.FindChild ("Full").gameObject;
			GameObject price = __go_items[i].transform.FindChild ("Price").gameObject;

			ItemVo item = Conf.item (iconList[i]);

			if (UserData.instance.itemNum (iconList[i]) >= UserData.instance.PACK_EXTEND + 1) {
				num.color = new Color32 (110, 85, 50, 255);
				full.SetActive (true);
				price.SetActive (false);
			} else {
				num.color = new Color (255, 0, 0);
				full.SetActive (false);
				price.SetActive (true);

				Text priceItem = __go_items[i].transform.FindChild ("Price/PriceVal").GetComponent<Text>();
				// Price is the item's diamond cost times the shortfall; having 1 of 3 costs 2 ×
				// diamond.
				priceItem.text = (item.diamond * (UserData.instance.PACK_EXTEND + 1 - UserData.instance.itemNum(iconList[i]))).ToString();
				fulfil = false;
			}

			num.text = UserData.instance.itemNum (iconList [i], UserData.instance.PACK_EXTEND + 1).ToString () + "/" + (UserData.instance.PACK_EXTEND + 1);
			Atlas.setName (icon, item.icon, 90);
		}
			
	}

	public void evt_buy_stuff(GameObject go, string args)
	{
		Sound.instance.Play ("ButtonOn");

		int itemId = int.Parse (args);

		// A negative value is the shortfall; having 1 of 3 gives -2, so the price is |-2 ×
		// diamond|. The value goes on to Tips still negative.
		int less = UserData.instance.itemNum (itemId) - (UserData.instance.PACK_EXTEND + 1);
		if (less >= 0) {
			UIDialog.instance.tips ("材料足够，不需要购买。");
			return;
		}

		int price = Mathf.Abs (less * Conf.item (itemId).diamond);
		// Diamonds are checked here before the dialog opens, and Tips checks them again on submit.
		if (UserData.instance.diamond < price) {
			UIDialog.instance.tips ("您的钻石不足哟。");
			return;
		}

		UIDialog.instance.show ("UI_DIALOG_TIPS");
		dialog.Tips.instance.setData(4, itemId, price, less);
	}

	public void call_do_buy(int itemId, int price, int num)
	{
		Debug.Log ("call_do_buy: " + itemId + " - " + price + " - " + num);
		// price is only logged here, because Tips' consume has already taken the diamonds; Abs
		// turns the negative shortfall into a positive count.
		UserData.instance.addItem (itemId, Mathf.Abs (num));
		OnEnable ();
	}

	private void evt_extend(GameObject go, string args)
	{
		Sound.instance.Play ("ButtonOn");
		if (!fulfil) {
			UIDialog.instance.tips ("您用的材料不足哟。");
			return;
		}

		// The count is raised first, so the deduction below uses the new value, which equals the
		// requirement shown: from 2 it becomes 3, and 3 of each material are removed.
		UserData.instance.PACK_EXTEND++;
		UIDialog.instance.hide ("UI_DIALOG_STORAGE_EXTEND");
		for(int i = 0; i < iconList.Count; i++){
			UserData.instance.addItem (iconList[i], UserData.instance.PACK_EXTEND * -1);
		}
		// Redraws the storage view for its current type so that the new capacity shows.
		Storage.instance.display (Storage.instance.typeId, null);
	}
}
