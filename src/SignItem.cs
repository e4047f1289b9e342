/*
 * Shows one day of the monthly sign-in grid. setData marks the day claimed when its id is a key in
 * the logs object, uses the first background for today and later days and the second for earlier
 * days, and enables the claim button only for today's unclaimed day. It also resolves the reward's
 * icon, name and count from its type. Both a click on the card and the button go to evt_give,
 * which sends request 5001 with the id. On reply it shows the reward dialog and reloads the grid
 * through SignReward.display.
 */
using DG.Tweening;

public class SignItem : UnityEngine.MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerUpHandler
{
	public UnityEngine.UI.Image __img_bg1;
	public UnityEngine.UI.Image __img_bg2;
	public UnityEngine.UI.Image __img_icon;
	public UnityEngine.UI.Image __img_gived;
	public UnityEngine.UI.Text __txt_day;
	public UnityEngine.UI.Text __txt_name;
	public UnityEngine.UI.Text __txt_nums;
	public UnityEngine.UI.Button __btn_submit;
	public UnityEngine.RectTransform __rect_content;
	private int id;
	private bool isGive;
	public void setData(entity.SignVo data, LitJson.JsonData logs, int today)
	{
		__txt_day.text = string.Format("第{0}天", data.day);
		id = data.id;
		isGive = false;
		// Any logs value that is not a JSON object leaves every day unclaimed.
		if (logs.IsObject && logs.Inst_Object.ContainsKey(data.id.ToString()))
		{
			__img_gived.gameObject.SetActive(true);
		}
		else
		{
			__img_gived.gameObject.SetActive(false);
			if (data.day == today)
			{
				isGive = true;
			}
		}
		if (data.day >= today)
		{
			__img_bg1.gameObject.SetActive(true);
			__img_bg2.gameObject.SetActive(false);
		}
		else
		{
			__img_bg1.gameObject.SetActive(false);
			__img_bg2.gameObject.SetActive(true);
		}
		__btn_submit.gameObject.SetActive(isGive);
		Util.o(__btn_submit).press(evt_give);
		string icon = string.Empty;
		string rewardName = string.Empty;
		// Types 2 and 3 use rewardId as the amount rather than as an id. For example, type 2 with
		// rewardId 50 shows "x50"; other types show "x1".
		string count = "1";
		if (data.type == 1)
		{
			entity.ItemVo item = Conf.item(data.rewardId);
			icon = item.icon;
			rewardName = item.name;
		}
		else if (data.type == 2)
		{
			icon = Tools.getPriceIcon(2);
			rewardName = "钻石";
			count = data.rewardId.ToString();
		}
		else if (data.type == 3)
		{
			icon = Tools.getPriceIcon(3);
			rewardName = "金币";
			count = data.rewardId.ToString();
		}
		else if (data.type == 4)
		{
			entity.BoatVo boat = Conf.boat(data.rewardId);
			icon = boat.iconphoto;
			rewardName = boat.name;
		}
		else if (data.type == 5)
		{
			entity.RoleVo role = Conf.role(data.rewardId);
			icon = role.icon;
			rewardName = role.name;
		}
		__txt_nums.text = "x" + count;
		__txt_name.text = rewardName;
		common.Atlas.setName(__img_icon, icon, 90f);
	}
	public void OnPointerClick(UnityEngine.EventSystems.PointerEventData data)
	{
		Sound.instance.Play("ButtonOn");
		evt_give(null, null);
	}
	private void evt_give(UnityEngine.GameObject go, string args)
	{
		// isGive is true only for today's unclaimed day, so clicks on any other day do nothing.
		if (!isGive)
		{
			return;
		}
		// The id is sent as a JSON string, for example {"id":"7"}.
		Recv.get(5001, "{\"id\":\"" + id + "\"}", (LitJson.JsonData res) =>
		{
			UIDialog.instance.show("UI_DIALOG_REWARD");
			Reward.instance.setData(res["reward"]);
			SignReward.instance.display();
		});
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
