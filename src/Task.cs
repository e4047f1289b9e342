/*
 * Runs the task list dialog. display rebuilds the rows each time: it destroys the old ones, drops
 * daily tasks whose end date is not today, takes in configured tasks the player now qualifies for,
 * and then lays out completed tasks first and accepted ones after, one TaskItem each. Update
 * switches rows on or off by their distance from the scroll view. refresh, called by TaskItem once
 * a reward closes, shows the loading object and rebuilds the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using libs.core;
using entity;

public class Task : UIDialogBase
{
	/// <summary>
	/// Target codes matched against TaskVo.target; TaskItem reads TAG_LEVEL and TAG_SETBUILD.
	/// </summary>
	public const int TAG_LEVEL = 1;
	public const int TAG_BUILD = 3;
	public const int TAG_SETBUILD = 4;
	public const int TAG_PRODUCT = 6;
	public const int TAG_COLLECT = 7;
	public const int TAG_ORDER = 9;
	public const int TAG_GOOD = 14;
	public const int TAG_GHOST = 18;

	public GameObject __go_scroll;
	public GameObject __go_content;
	public GameObject __go_item;
	public GameObject __go_loading;

	private RectTransform rectTransform;
	public GameObject __go_empty;
	public List<GameObject> elemList = new List<GameObject>();

	/// <summary>
	/// Adds up frame time so that the visibility pass runs about once every 0.1 seconds.
	/// </summary>
	private float updateDelay = 0;

	public static Task instance = null;

	void Awake()
	{
		instance = this;
		Util.o (__btn_close).press (evt_hide_window, "UI_DIALOG_TASK");
		rectTransform = __go_scroll.GetComponent<RectTransform>();
	}

	private void evt_hide_window(GameObject go, string args)
	{
		// While UserData.step holds one of these values, the close button does nothing.
		if(UserData.instance.step == 100603 || UserData.instance.step == 101303 || UserData.instance.step == 102203) {
			return;
		}
		__go_content.SetActive (false);
		evt_hide_dialog (go, args);
	}

	private void OnEnable()
	{
		__go_content.SetActive (false);
		display ();
	}

	void Update()
	{
		if (updateDelay > 0.1f) {
			updateDelay = 0;
			for(int i = 0; i < elemList.Count; i++){
				// A row stays active only while its vertical offset, in the scroll view's local
				// space, is less than the view's height.
				bool visible = Mathf.Abs(rectTransform.InverseTransformPoint(elemList[i].transform.position).y) < rectTransform.rect.height;
				if(visible != elemList[i].activeSelf){
					elemList[i].SetActive(visible);
				}
			}
		}
		updateDelay += Time.deltaTime;
	}

	public void refresh()
	{
		__go_loading.SetActive (true);
		__go_content.SetActive (false);
		display ();
	}

	private void display()
	{
		Dictionary<int, TaskVo> taskListConf = BaseEntity<TaskVo>.list;
		elemList.Clear();
		for (int i = 0; i < __go_content.transform.childCount; i++) {
			// Destroy takes effect at the end of the frame, so childCount stays the same while
			// this loop runs.
			Destroy (__go_content.transform.GetChild (i).gameObject);
		}


		// Ids are collected first and removed afterwards, because removing from a dictionary
		// during foreach throws.
		List<int> del = new List<int>();
		foreach(int id in UserData.instance.TASK.Keys){
			try{
				if(Conf.task(id).type == 2){
					// Turns etime into a time string; the date part before the space must equal
					// today.
					string[] etimes = Util.time2str (long.Parse (UserData.instance.TASK [id]["etime"].ToString())).Split (' ');
					if (!etimes [0].Equals (Util.TADAY)) {
						del.Add (id);
					}
				}
			} catch(System.NullReferenceException ex) {
				// A task whose lookup throws NullReferenceException is logged and kept.
				Debug.Log (ex + " - " + id);
			}
		}
		for(int i = 0; i < del.Count; i++){
			UserData.instance.TASK.Remove (del [i]);
			Util.Statistics ("_DATA_EYE_LEVELS_FAIL_", del [i].ToString ());
		}




		List<int> completes = new List<int>();
		List<int> acceptes = new List<int>();
		Dictionary<int, JsonData>.KeyCollection keys = UserData.instance.TASK.Keys;
		foreach (int i in keys){
			// Status 2 means complete; every other status counts as accepted.
			if (int.Parse(UserData.instance.TASK [i] ["status"].ToString ()) == 2) {
				completes.Add (i);
			} else {
				acceptes.Add (i);
			}
		}

		foreach(int i in taskListConf.Keys){

			// A configured task is a candidate only if it was never completed, is not already
			// held, and the player's level is at least its level. Because of this, the Add calls
			// below never meet a duplicate key.
			if(!UserData.instance.TASK_COMPLETE.Contains(i)
			&& !completes.Contains(i)
			&& !acceptes.Contains(i)
			&& UserData.instance.level >= taskListConf[i].level){
				// Type 1 tasks start when they have no prerequisite (0) or their prerequisite is
				// completed.
				if(taskListConf[i].type == 1){
					if(taskListConf[i].require == 0 || UserData.instance.TASK_COMPLETE.Contains(taskListConf[i].require)){
						acceptes.Add (i);
						Util.Statistics ("_DATA_EYE_TASK_BEGIN_", i + "|" + 1);
						UserData.instance.TASK.Add (i, UserData.instance.newTaskData());
					}
				}
				// Type 2 tasks start only when TASK_TADAY is not today and the level matches
				// exactly.
				if(taskListConf[i].type == 2 && !Util.TADAY.Equals(UserData.instance.TASK_TADAY) && UserData.instance.level == taskListConf[i].level){
					if(taskListConf[i].require == 0 || UserData.instance.TASK_COMPLETE.Contains(taskListConf[i].require)){
						acceptes.Add (i);
						Util.Statistics ("_DATA_EYE_TASK_BEGIN_", i + "|" + 3);
						UserData.instance.TASK.Add (i, UserData.instance.newTaskData());
					}
				}
			}
		}
		bool is_new_daily = false;

		foreach (int i in UserData.instance.TASK.Keys) {
			try{
				if (Conf.task (i).type == 2) {
					is_new_daily = true;
				}
			} catch(System.NullReferenceException ex) {
				Debug.Log (ex + " - " + i);
			}
		}
		// Marks today as handled whenever any type-2 task is held, so daily tasks are not offered
		// again that day.
		if (is_new_daily) {
			UserData.instance.TASK_TADAY = Util.TADAY;
		}

		// Accepted ids follow the completed ones, so completed tasks show first.
		for (int i = 0; i < acceptes.Count; i++) {
			completes.Add (acceptes [i]);
		}

		float itemHeight = __go_item.GetComponent<RectTransform> ().rect.height;
		// Content height is row height × count; 5 rows of 120 give 600.
		__go_content.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0, itemHeight * completes.Count);
		for (int i = 0; i < completes.Count; i++) {
			GameObject go = GameObject.Instantiate(__go_item);
			go.name = taskListConf [completes [i]].name;
			go.transform.SetParent (__go_content.transform);
			TaskItem taskItem = go.GetComponent<TaskItem>();
			taskItem.setData( completes [i] );
			// Row i sits at y = -i × height, stacked downward.
			go.transform.localPosition = new Vector3 (0, (i * itemHeight) * -1.0f, 0);
			go.transform.localScale = __go_item.transform.localScale;
			elemList.Add(go);
		}

		__go_loading.SetActive (false);
		__go_content.SetActive (true);
	}
}
