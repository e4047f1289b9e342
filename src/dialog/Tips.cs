/*
 * Runs a diamond purchase confirmation. One setData overload stores the type and price for types 1
 * to 3, and the other adds the item and count for type 4. Each sets the message. evt_submit checks
 * the balance, consumes the diamonds, applies the effect of the type, updates the status bar and
 * hides the dialog. Type 4 hands off to StorageExtend.call_do_buy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dialog{
public class Tips : UIDialogBase
{
	public static Tips instance = null;

	public Text __txt_tips;
	public Button __btn_submit;

	/// <summary>
	/// These fields persist between uses; the two-argument setData leaves itemId and nums
	/// unchanged.
	/// </summary>
	private int price = 0;
	private int types = 0;
	private int itemId = 0;
	private int nums = 0;

	void Awake()
	{
		instance = this;
		Util.o (__btn_close).press (evt_hide_dialog, "UI_DIALOG_TIPS");
		Util.o (__btn_submit).press (evt_submit);
	}
		
	// 1 - 增加1次今日停泊次数
	// 2 - 增加1的船数容量
	// 3 - 增加 5的好友容量
	public void setData(int _types, int _price)
	{
		price = _price;
		types = _types;
		// A type outside 1 to 3 leaves the previous text in place.
		if (types == 1) {
			__txt_tips.text = string.Format ("你确定使用<color=#990000>{0}钻石</color>增加今日停泊次数（+1）吗？", price);
		} else if(types == 2) {
			__txt_tips.text = string.Format ("你确定使用<color=#990000>{0}钻石</color>增加船舶数量的上限（+1）吗？", price);
		} else if(types == 3) {
			__txt_tips.text = string.Format ("你确定使用<color=#990000>{0}钻石</color>增加好友数量的上限（+5）吗？", price);
		}
	}

	// 4 - 材料的购买
	public void setData(int _types, int _itemId, int _price, int _nums)
	{
		types = _types;
		itemId = _itemId;
		price = _price;
		nums = _nums;
		__txt_tips.text = string.Format ("你确定使用<color=#990000>{0}钻石</color>购买材料么？", price);
	}

	private void evt_submit(GameObject go, string args)
	{
		Sound.instance.Play ("ButtonOn");
		// The dialog stays open when the balance is too low or consume reports failure.
		if (UserData.instance.diamond < price) {
			UIDialog.instance.tips ("您的钻石不足哟。");
		} else {
			UserData.instance.consume (2, price, (bool status) => {
				if(status){
					if (types == 1) {
						// Sends an empty JSON body with no callback, while the counters change
						// locally.
						Recv.send(9008,"{}", null);
						UserData.instance.BOAT_COUNT++;
						Boat.instance.update ();
					} else if(types == 2) {
						Recv.send(9009,"{}", null);
						UserData.instance.BOAT_EXTEND++;
						UserData.instance.BOAT_TOTAL++;
						Boat.instance.update ();
					} else if(types == 3) {
						Recv.send(7004,"{}", null);
						UserData.instance.FRIEND_TOTAL += 5;
						UserData.instance.FRIEND_EXTEND++;
						Friend.instance.update ();
					} else if(types == 4) {
						// nums may be negative; call_do_buy applies Abs to it.
						StorageExtend.instance.call_do_buy(itemId, price, nums);
					}
					UIStatus.instance.update ();
					UIDialog.instance.hide("UI_DIALOG_TIPS");
				}
			});
		}
	}
}
}
