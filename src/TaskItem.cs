/*
 * Runs one row of the task list. setData fills the texts from the task config and its saved
 * progress, and shows the claim button only for status 2. A claim press builds the reward as JSON
 * for the reward dialog, removes the task and records it as completed. The actual grants wait
 * until the reward dialog closes and evt_close_callback runs, which then refreshes the list.
 * Pointer presses shrink and restore the content.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using LitJson;
using DG.Tweening;
using entity;

public class TaskItem: MonoBehaviour,IPointerDownHandler,IPointerUpHandler
{
	public Text __txt_name;
	public Text __txt_desc;
	public Text __txt_gold;
	public Text __txt_exp;
	public Text __txt_diamond;
	public Image __img_diamond;
	public Image __img_icon1;
	public Image __img_icon2;

	public Image __img_give;
	public Image __img_complete;
	public Button __btn_give;

	public RectTransform __rect_content;

	/// <summary>
	/// Set by setData and read by both claim handlers.
	/// </summary>
	private int taskId;

	void Awake()
	{
		Util.o (__btn_give).press (evt_submit_give);
	}

	public void setData(int id)
	{
		taskId = id;
		TaskVo taskVo = Conf.task (id);
		if (taskVo.target == Task.TAG_LEVEL) {
			// For level and set-build targets, num is overwritten with live values before it is
			// shown.
			UserData.instance.TASK [id] ["num"] = UserData.instance.level;
		}
		if(taskVo.target == Task.TAG_SETBUILD) {
			UserData.instance.TASK [id] ["num"] = UserData.instance.buildNum (taskVo.args1);
		}
		// A num of 3 with an args2 of 5 shows as "（3/5）".
		string process = "（" + UserData.instance.TASK [id] ["num"] + "/" + taskVo.args2 + "）";
		__txt_name.text = taskVo.name + process;
		__txt_desc.text = taskVo.desc;
		__txt_gold.text = taskVo.gold.ToString ();
		__txt_exp.text = taskVo.exp.ToString ();
		if (taskVo.diamond > 0) {
			__img_diamond.gameObject.SetActive (true);
			__txt_diamond.text = taskVo.diamond.ToString ();
		} else {
			__img_diamond.gameObject.SetActive (false);
			__txt_diamond.text = string.Empty;
		}
		if (taskVo.type == 1) {
			__img_icon1.gameObject.SetActive (true);
			__img_icon2.gameObject.SetActive (false);
		} else {
			__img_icon1.gameObject.SetActive (false);
			__img_icon2.gameObject.SetActive (true);
		}
		if (int.Parse(UserData.instance.TASK [id] ["status"].ToString ()) == 2) {
			__img_give.gameObject.SetActive (false);
			__img_complete.gameObject.SetActive (true);
			__btn_give.gameObject.SetActive (true);
		} else {
			__img_give.gameObject.SetActive (true);
			__img_complete.gameObject.SetActive (false);
			__btn_give.gameObject.SetActive (false);
		}

	}

	private void evt_submit_give(GameObject go, string args)
	{
		//播放音效
		Sound.instance.Play("TaskComplete"); 

		//显示奖励界面
		UIDialog.instance.show ("UI_DIALOG_REWARD", evt_close_callback);

		TaskVo taskVo = Conf.task (taskId);

		//生成json数据用于显示
		JsonWriter writer = new JsonWriter ();
		// Only positive rewards are written; gold and exp go through buffer with the same
		// arguments used when they are granted later.
		writer.WriteObjectStart ();
		if (taskVo.gold > 0) {
			writer.WritePropertyName ("gold");
			writer.Write (UserData.instance.buffer (1, taskVo.gold));
		}
		if (taskVo.exp > 0) {
			writer.WritePropertyName ("exp");
			writer.Write (UserData.instance.buffer (2, taskVo.exp));
		}
		if (taskVo.diamond > 0) {
			writer.WritePropertyName ("diamond");
			writer.Write (taskVo.diamond);
		}
		if(taskVo.itemId > 0) {
			writer.WritePropertyName ("item");
			writer.Write (taskVo.itemId);
		}
		writer.WriteObjectEnd ();

		Reward.instance.setData (JsonMapper.ToObject(writer.ToString()));

		// The task is removed and marked completed right away, before the reward closes; the
		// Contains check keeps the statistic and list entry from doubling.
		UserData.instance.TASK.Remove (taskId);
		if(!UserData.instance.TASK_COMPLETE.Contains(taskId)) {
			Util.Statistics ("_DATA_EYE_TASK_COMPLETE_", taskId.ToString ());
			UserData.instance.TASK_COMPLETE.Add (taskId);
		}

		Guide.instance.CompleteTask (taskId);

	}

	//这个是奖励界面关闭时候触发
	private void evt_close_callback()
	{
		// Reads the config again through taskId. Diamonds are reloaded rather than added.
		TaskVo taskVo = Conf.task (taskId);
		if (taskVo.gold > 0) {
			UserData.instance.addGold (UserData.instance.buffer(1, taskVo.gold));
		}
		if (taskVo.exp > 0) {
			UserData.instance.addExp ( UserData.instance.buffer(2,taskVo.exp));
		}
		if (taskVo.diamond > 0) {
			UserData.instance.reloadDiamond ();
		}
		if(taskVo.itemId > 0) {
			UserData.instance.addItem(taskVo.itemId, 1);
		}
		// This rebuilds the list and destroys this row with it.
		Task.instance.refresh ();
	}

	public void OnPointerDown(PointerEventData data)
	{
		// The content shrinks to 0.95 while pressed and returns to 1.0 on release.
		__rect_content.DOScale (new Vector3 (0.95f, 0.95f, 0.95f), 0.3f);
	}

	public void OnPointerUp(PointerEventData data)
	{
		__rect_content.DOScale (new Vector3 (1.0f, 1.0f, 1.0f), 0.3f);
	}
}
