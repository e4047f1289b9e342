/*
 * Shows the speed-up popup for a running timer, in one of two modes chosen by SpeedType. Mode 1
 * comes from setData and tracks a player building, reading its cdtime and fillAmount from
 * UserData.BUILD. Mode 2 comes from setDataByOther and computes progress from the start time ctime
 * and the duration total. update refreshes the text and slider, and hides the popup once the fill
 * reaches 1. evt_donext swaps to the confirm dialog and passes it the same mode's data.
 */
using DG.Tweening;

public class SpeedUp : UIDialogBase
{
	public UnityEngine.UI.Button __btn_submit;
	public UnityEngine.UI.Image __img_icon;
	public UnityEngine.UI.Text __txt_cdtime;
	public UnityEngine.UI.Image __img_slider;
	private string buildId;
	public UnityEngine.Sprite __spr_extend_land;
	public UnityEngine.Sprite __spr_extend_bridge;
	private int SpeedType;
	private int total;
	private int ctime;
	private int types;
	public string[] infos;
	public static SpeedUp instance = null;
	private void Awake()
	{
		instance = this;
		Util.o(__btn_submit).press(evt_donext);
	}
	public void setData(string _buildId)
	{
		SpeedType = 1;
		buildId = _buildId;
		// buildId must be a key in BUILD.
		BuildDataVo buildData = UserData.instance.BUILD[buildId];
		if (buildData.typeId == 4)
		{
			common.Atlas.setName(__img_icon, Conf.build(buildData.staticId).icon, 80f);
		}
		else
		{
			int itemId = 0;
			if (buildData.typeId == 1)
			{
				itemId = buildData.args1;
			}
			else
			{
				itemId = Conf.build(buildData.staticId).itemId1;
			}
			entity.ItemVo item = Conf.item(itemId);
			common.Atlas.setName(__img_icon, item.icon, 80f);
		}
		// The camera target is 64 units above the building. That makes offsetX always 0 and
		// offsetY -64, so the popup is anchored at (0, -64).
		float targetX = buildData.go.transform.localPosition.x;
		float targetY = buildData.go.transform.localPosition.y + 64f;
		float offsetX = (targetX - buildData.go.transform.localPosition.x) * -1f;
		float offsetY = (targetY - buildData.go.transform.localPosition.y) * -1f;
		gameObject.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(offsetX, offsetY);
		Build.instance.__go_camera.transform.DOLocalMove(new UnityEngine.Vector3(targetX, targetY, 0f), 0.3f, false);
		update();
		Guide.instance.OpenSpeedUp();
	}
	public void setDataByOther(int _types, int _ctime, string[] _infos)
	{
		SpeedType = 2;
		infos = _infos;
		types = _types;
		ctime = _ctime;
		for (int i = 0; i < _infos.Length; i++)
		{
			UnityEngine.Debug.Log("_infos[" + i + "]" + _infos[i]);
		}
		if (types == 1)
		{
			// Only type 1 sets total and the icon. infos[4] must parse as an int; for example, "3"
			// reads roleprice 703.
			total = Conf.roleprice(700 + int.Parse(_infos[4])).time;
			__img_icon.sprite = __spr_extend_land;
			__img_icon.GetComponent<UnityEngine.RectTransform>().sizeDelta = new UnityEngine.Vector2(80f, 80f);
		}
		update();
	}
	public void update()
	{
		if (SpeedType == 1)
		{
			__txt_cdtime.text = UserData.instance.BUILD[buildId].cdtime;
			__img_slider.fillAmount = UserData.instance.BUILD[buildId].fillAmount;
		}
		else if (SpeedType == 2)
		{
			// For example, with total 600 and a start 150 seconds ago, this shows 450 seconds left
			// and a fill of 0.25.
			int remaining = total - (Util.dt2time() - ctime);
			__txt_cdtime.text = Util.sec2cd(remaining);
			__img_slider.fillAmount = (float)(Util.dt2time() - ctime) / (float)total;
		}
		// The popup closes itself only while it is active.
		if (__img_slider.fillAmount >= 1f && UIDialog.instance.__go_speed_up.activeSelf)
		{
			UIDialog.instance.hide("UI_DIALOG_SPEED_UP");
		}
	}
	private void evt_donext(UnityEngine.GameObject go, string args)
	{
		Sound.instance.Play("ButtonOn");
		UIDialog.instance.show("UI_DIALOG_SPEED_UP_CONFIRM");
		UIDialog.instance.hide("UI_DIALOG_SPEED_UP");
		if (SpeedType == 1)
		{
			SpeedUpConfirm.instance.setData(buildId);
		}
		else if (SpeedType == 2)
		{
			// The confirm dialog gets total and ctime, not the remaining time.
			SpeedUpConfirm.instance.setDataByOther(types, total, ctime);
		}
	}
}
