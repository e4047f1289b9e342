/*
 * Quantity picker for selling an owned item at its configured sell price. Pressing add or reduce
 * changes the count once at once. While the button is held, Update repeats the step at a shrinking
 * interval and redraws the count and total. Submit rechecks the owned amount, removes the items
 * and pays out the gold.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SellConfirm : UIDialogBase {
	public static SellConfirm instance;
	
	public Image __img_icon;
	public Text __txt_name;
	public Text __txt_sPrice;
	public Text __txt_total;
	public Text __txt_tPrice;
	public Button __btn_add;
	public Text __txt_num;
	public Button __btn_reduce;
	public Button __btn_submit;

	private int   itemId;
	private int   itemNum = 1;
	private int   price;
	private int   itemTotal;
	private bool  add;
	private bool  reduce;
	/// <summary>
	/// Seconds accumulated since the last repeat; another step fires once this exceeds step.
	/// </summary>
	private float updateDelay;
	private float step = 0.3f;
	
	
	void Awake () {
		instance = this;
		Util.o(__btn_close).press (evt_hide_dialog , "UI_DIALOG_SELL_CONFIRM");
		Util.o (__btn_submit).press (evt_submit);

		EventTriggerListener.Get(__btn_add.gameObject).onDown = go => {
			itemNum = itemNum >= itemTotal ? itemTotal : itemNum + 1;
			add = true;
			updateDelay = 0;
			step = 0.3f;
		};
		
		EventTriggerListener.Get(__btn_add.gameObject).onUp = go => {
			add = false;
			updateDelay = 0;
			step = 0.3f;
		};

		EventTriggerListener.Get(__btn_reduce.gameObject).onDown = go => {
			itemNum = itemNum <= 1 ? 1 : itemNum - 1;
			reduce = true;
			updateDelay = 0;
			step = 0.3f;
		};
		
		EventTriggerListener.Get(__btn_reduce.gameObject).onUp = go => {
			reduce = false;
			updateDelay = 0;
			step = 0.3f;
		};
	}

	void Update () {
		if (updateDelay > step) {
			updateDelay = 0;
			if (add) {
				itemNum = itemNum >= itemTotal ? itemTotal : itemNum + 1;
			} 
			
			if (reduce) {
				itemNum = itemNum <= 1 ? 1 : itemNum - 1;
			}
		}

		if (add || reduce) {
			// The interval shrinks by 0.01 per frame, from 0.3 down to a floor of 0.03. Because
			// the shrink is per frame rather than per second, how fast the repeats speed up
			// depends on frame rate.
			step = step < 0.03f ? 0.03f : step - 0.01f;
			updateDelay = updateDelay + Time.deltaTime;
			__txt_num.text = itemNum.ToString ();
			__txt_tPrice.text = (price * itemNum).ToString ();
		}
	}

	public void setData(int _itemId) {
		itemId = _itemId;
		itemNum = 1;

		entity.ItemVo item = Conf.item (itemId);
		price = item.sell;
		itemTotal = UserData.instance.itemNum (itemId);
		
		__txt_name.text = item.name;
		__txt_sPrice.text = price.ToString ();
		__txt_total.text = itemTotal.ToString ();
		
		common.Atlas.setName (__img_icon , item.icon , 100);
		__txt_num.text = itemNum.ToString ();
		__txt_tPrice.text = (price * itemNum).ToString ();
	}

	private void evt_submit(GameObject go , string args) {
		// Checks against the owned amount now, not the itemTotal cached in setData. For example,
		// selling 4 at price 30 removes 4 items and adds 120 gold.
		if (itemNum > UserData.instance.itemNum(itemId)) {
			UIDialog.instance.tips("数量错误");
			return ;
		}

		UserData.instance.addItem (itemId, itemNum * -1);
		UserData.instance.addGold (itemNum * price);
		UIDialog.instance.hide ("UI_DIALOG_SELL_CONFIRM");
		UIStatus.instance.update ();
	}
}
