/*
 * Fills and handles one shop card. setData reads the store row and the player's data to set the
 * title, icon, stats, price, lock overlay and "new" and "owned" markers. It also records storeId,
 * buildId, unlock and num, which the click handler reads back. A click on a locked card only shows
 * its unlock level. Unlocked building entries are checked for purchase limit, currency and a free
 * worker, then go to Build.create and the shop closes. Types 1, 3, 4 and 6 open the buy-confirm
 * dialog. Pressing shrinks the card to 0.95 and releasing restores it, each over 0.3 seconds.
 */
using DG.Tweening;

public class ShopItem : UnityEngine.MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler
{
	public UnityEngine.UI.Text __txt_title;
	public UnityEngine.UI.Image __img_icon;
	public UnityEngine.UI.Text __txt_happy;
	public UnityEngine.UI.Text __txt_time;
	public UnityEngine.UI.Text __txt_size;
	public UnityEngine.UI.Text __txt_complete;
	public UnityEngine.UI.Image __img_price;
	public UnityEngine.UI.Text __txt_price;
	public UnityEngine.GameObject __go_unlock;
	public UnityEngine.UI.Text __txt_unlock;
	public UnityEngine.GameObject __go_row1;
	public UnityEngine.GameObject __go_row2;
	public UnityEngine.GameObject __go_row3;
	public UnityEngine.GameObject __go_row4;
	public UnityEngine.GameObject __go_new;
	public UnityEngine.GameObject __go_exists;
	public UnityEngine.RectTransform __rect_content;
	/// <summary>
	/// storeId, buildId, unlock and num are written by setData and read by OnPointerClick. unlock
	/// stays 0 unless a lock applies, and a positive value blocks purchase.
	/// </summary>
	private int storeId;
	private int buildId;
	private int unlock;
	/// <summary>
	/// The purchase limit for types 7 and 8. setData recomputes it only for mode "n" builds;
	/// otherwise it stays 1, so owning one already counts as the limit.
	/// </summary>
	private int num = 1;
	public void setData(int id)
	{
		entity.StoreVo store = Conf.store(id);
		storeId = id;
		__txt_title.text = store.name;
		string icon = string.Empty;
		buildId = store.itemId;
		__go_unlock.SetActive(true);
		__go_new.SetActive(false);
		if (store.typeId == 1 || store.typeId == 6)
		{
			icon = Conf.role(store.itemId).icon;
			entity.RoleVo role = Conf.role(store.itemId);
			if (role.unlock <= UserData.instance.level)
			{
				__go_unlock.SetActive(false);
			}
			else
			{
				__go_unlock.transform.FindChild("UnlockVal").GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}级解锁", role.unlock);
				unlock = role.unlock;
			}
			// A type 6 card is marked owned at 5 pets, the same count at which Shop moves it to
			// the sold-out group.
			if (store.typeId == 6 && UserData.instance.petNum(buildId) >= 5)
			{
				__go_exists.SetActive(true);
				__go_new.SetActive(false);
			}
			else
			{
				// Type 1 never shows the "new" marker.
				if (store.typeId != 1)
				{
					__go_new.SetActive(UserData.instance.newShopItem);
				}
				__go_exists.SetActive(false);
			}
			__txt_happy.text = "0";
			__txt_time.text = "0";
			__txt_size.text = "0";
			__txt_complete.text = "0";
		}
		else if (store.typeId == 2 || store.typeId == 4 || store.typeId == 5 || store.typeId == 7 || store.typeId == 8 || store.typeId == 9)
		{
			entity.BuildVo build = Conf.build(store.itemId);
			icon = build.icon;
			if (build.unlock <= UserData.instance.level)
			{
				__go_unlock.SetActive(false);
				// Types 2 and 9 get no "new" marker here. Type 2 is decided just below, after its
				// count cap.
				if (store.typeId != 2 && store.typeId != 9)
				{
					__go_new.SetActive(UserData.instance.newShopItem);
				}
			}
			else
			{
				__go_unlock.transform.FindChild("UnlockVal").GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}级解锁", build.unlock);
				unlock = build.unlock;
				__go_new.SetActive(false);
			}
			// A type 2 building caps at level * 2 + 2. For example, at level 4 the cap is 10;
			// owning 10 shows a lock at level 5 and sets unlock, which blocks the click.
			if (store.typeId == 2 && UserData.instance.level * 2 + 2 <= UserData.instance.buildNum(store.itemId))
			{
				__go_unlock.SetActive(true);
				unlock = UserData.instance.level + 1;
				__go_unlock.transform.FindChild("UnlockVal").GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}级解锁", unlock);
				__go_new.SetActive(false);
			}
			else if (store.typeId == 2)
			{
				__go_new.SetActive(UserData.instance.newShopItem);
			}
			// num counts the increment.level entries at or below the player level. For example,
			// with levels [3,5,8] at level 6, num is 2 and nextLevel is 8. If the player already
			// owns num but fewer than all, the card reads unlock at nextLevel.
			if (Conf.build(store.itemId).increment["mode"].Equals(new LitJson.JsonData("n")))
			{
				LitJson.JsonData levels = Conf.build(store.itemId).increment["level"];
				int nextLevel = 1;
				num = 0;
				for (int i = 0; i < levels.Count; i++)
				{
					if (int.Parse(levels[i].ToString()) > UserData.instance.level)
					{
						nextLevel = int.Parse(levels[i].ToString());
						break;
					}
					num++;
				}
				// When every level is reached, nextLevel stays 1 but num equals levels.Count, so
				// this test fails and no lock is shown.
				if (UserData.instance.buildNum(store.itemId) >= num && UserData.instance.buildNum(store.itemId) < levels.Count)
				{
					__go_unlock.SetActive(true);
					unlock = nextLevel;
					__go_unlock.transform.FindChild("UnlockVal").GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}级解锁", unlock);
					__go_new.SetActive(false);
				}
			}
			// If both values are positive, the second assignment wins and the "-" rate is shown.
			if (build.hatime > 0)
			{
				__txt_happy.text = "+" + string.Format("{0}/分钟", build.hatime);
			}
			if (build.hstime > 0)
			{
				__txt_happy.text = "-" + string.Format("{0}/分钟", build.hstime);
			}
			__txt_time.text = Util.sec2cd(build.ctime);
			__txt_size.text = build.sx + "x" + build.sy;
			__txt_complete.text = build.complete.ToString();
			// The owned marker appears only when no lock overlay is showing.
			if ((store.typeId == 7 || store.typeId == 8) && UserData.instance.buildNum(buildId) >= num)
			{
				if (!__go_unlock.activeSelf)
				{
					__go_exists.SetActive(true);
					__go_new.SetActive(false);
				}
			}
			else
			{
				__go_exists.SetActive(false);
			}
		}
		else if (store.typeId == 3)
		{
			entity.ItemVo item = Conf.item(store.itemId);
			icon = item.icon;
			if (item.unlock <= UserData.instance.level)
			{
				__go_unlock.SetActive(false);
				__go_new.SetActive(UserData.instance.newShopItem);
			}
			else
			{
				__go_unlock.transform.FindChild("UnlockVal").GetComponent<UnityEngine.UI.Text>().text = string.Format("{0}级解锁", item.unlock);
				unlock = item.unlock;
				__go_new.SetActive(false);
			}
			__txt_happy.text = "0";
			__txt_time.text = Util.sec2cd(item.ctime);
			__txt_size.text = "1x1";
			__txt_complete.text = "0";
		}
		common.Atlas.setName(__img_icon, icon, 120f);
		Tools.setPriceIcon(__img_price, store.priceType);
		// Role prices depend on how many the player holds. priceId is store.id * 100 + count, with
		// count at least 1. For example, store 12 with 0 held looks up 1201, and with 3 held looks
		// up 1203.
		if (store.typeId == 1 || store.typeId == 6)
		{
			int count = UserData.instance.petNum(store.itemId);
			if (count <= 0)
			{
				count = 1;
			}
			int priceId = store.id * 100 + count;
			int money = Conf.roleprice(priceId).money;
			__txt_price.text = money.ToString();
		}
		else
		{
			__txt_price.text = store.price.ToString();
		}
	}
	public void OnPointerClick(UnityEngine.EventSystems.PointerEventData data)
	{
		Sound.instance.Play("ButtonOff");
		if (unlock > 0)
		{
			UIDialog.instance.tips(string.Format("{0}级解锁", unlock));
			return;
		}
		entity.StoreVo store = Conf.store(storeId);
		// Building types are bought directly here, with no confirm dialog.
		if (store.typeId == 2 || store.typeId == 5 || store.typeId == 7 || store.typeId == 8 || store.typeId == 9)
		{
			if ((store.typeId == 7 || store.typeId == 8) && UserData.instance.buildNum(buildId) >= num)
			{
				UIDialog.instance.tips(string.Format("该建筑只能购买{0}次。", num), true);
				return;
			}
			// Only price types 3 and 2 are checked against gold and diamond; other price types
			// pass straight through.
			if (store.priceType == 3)
			{
				if (UserData.instance.gold < store.price)
				{
					UIDialog.instance.tips("您的金币不足哟。");
					return;
				}
			}
			else if (store.priceType == 2 && UserData.instance.diamond < store.price)
			{
				UIDialog.instance.tips("您的钻石不足哟。");
				return;
			}
			// Type 8 needs a free worker: workerCount minus worker must be positive.
			if (store.typeId == 8 && UserData.instance.workerCount - UserData.instance.worker <= 0)
			{
				UIDialog.instance.tips("没有空闲的工人啦！", true);
				return;
			}
			Build.instance.lastNX = 0;
			Build.instance.lastNY = 0;
			Build.instance.create(store);
			Guide.instance.buyBuild();
			UIDialog.instance.hide("UI_DIALOG_SHOP");
		}
		else if (store.typeId == 4)
		{
			// The confirm dialog is shown first and then filled with this card's store id.
			UIDialog.instance.show("UI_DIALOG_BUY_CONFIRM");
			BuyConfirm.instance.setData(storeId);
		}
		else if (store.typeId == 1 || store.typeId == 3 || store.typeId == 6)
		{
			if (store.typeId == 6 && UserData.instance.petNum(buildId) >= 5)
			{
				UIDialog.instance.tips(string.Format("该建筑只能购买{0}次。", 5));
				return;
			}
			UIDialog.instance.show("UI_DIALOG_BUY_CONFIRM");
			BuyConfirm.instance.setData(storeId);
		}
	}
	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData data)
	{
		__rect_content.DOScale(new UnityEngine.Vector3(0.95f, 0.95f, 0.95f), 0.3f);
	}
	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData data)
	{
		__rect_content.DOScale(new UnityEngine.Vector3(1f, 1f, 1f), 0.3f);
	}
}
