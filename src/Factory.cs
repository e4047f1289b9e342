/*
 * Drives a building's production panel. show loads the building record from UserData by id, lays
 * out nine queue slots according to the building's capacity (args1), fills either the eight-slot
 * or the three-slot product list from the building config, places the add-capacity button, slides
 * the panels in and calls refresh. refresh and update draw the queued items in data.work into the
 * queue slots, and update also toggles the speed-up button and countdown. evt_doWork checks
 * capacity, the materials in expend and a free worker, then deducts the materials and appends
 * selectItemId to the queue. buildId ties all of these to the building last shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using entity;
using common;
using Spine;
using AnimationState = Spine.AnimationState;
using Atlas = common.Atlas;

public partial class Factory : MonoBehaviour {
	public GameObject __go_list;
	public GameObject __go_detail;
	public GameObject __go_rank;
	public Button __btn_close;
	public Text __txt_build_name;
	public GameObject __go_listItem1;
	public GameObject __go_listItem2;
	public GameObject __go_listItem3;
	public GameObject __go_listItem4;
	public GameObject __go_listItem5;
	public GameObject __go_listItem6;
	public GameObject __go_listItem7;
	public GameObject __go_listItem8;
	public GameObject __go_listItemB1;
	public GameObject __go_listItemB2;
	public GameObject __go_listItemB3;
	public Text __txt_name;
	public Text __txt_time;
	public GameObject __go_detailItem1;
	public GameObject __go_detailItem2;
	public GameObject __go_detailItem3;
	public GameObject __go_detailItem4;
	public Button __btn_dowork;
	public Button __btn_speed;
	public Button __btn_addRank;
	public GameObject __go_rankItem1;
	public GameObject __go_rankItem2;
	public GameObject __go_rankItem3;
	public GameObject __go_rankItem4;
	public GameObject __go_rankItem5;
	public GameObject __go_rankItem6;
	public GameObject __go_rankItem7;
	public GameObject __go_rankItem8;
	public GameObject __go_rankItem9;
	public GameObject __go_cdtime;
	public Text __txt_cdtime;
	
	private int selectItemId;
	private string buildId;
	public bool isShow;
	private GameObject selectItem;
	/// <summary>
	/// Full product list: key n is the button for config slot itemId n, from 1 to 8.
	/// </summary>
	private Dictionary<int, GameObject> listItem = new Dictionary<int, GameObject>();
	/// <summary>
	/// Compact layout with three buttons, used when the items shown fill no slot past the third.
	/// </summary>
	private Dictionary<int, GameObject> listBtem = new Dictionary<int, GameObject>();
	private Dictionary<int, GameObject> detailItem = new Dictionary<int, GameObject>();
	/// <summary>
	/// Queue slots 1 to 9. Slot i shows the i-th entry of data.work, and only the first args1 slots
	/// are made visible.
	/// </summary>
	private Dictionary<int, GameObject> rankItem = new Dictionary<int, GameObject>();

	/// <summary>
	/// Config slot number to item id for the building on show; 0 marks an empty slot.
	/// </summary>
	private Dictionary<int, int> item = new Dictionary<int, int>();
	/// <summary>
	/// Item id to the amount evt_doWork requires and deducts for one job.
	/// </summary>
	private Dictionary<int, int> expend = new Dictionary<int, int>();

	/// <summary>
	/// Set in Awake, so it holds the most recently awakened panel.
	/// </summary>
	public static Factory instance = null;

	void Awake () {
		instance = this;
		Util.o (__btn_close).press (delegate(GameObject go, string args) {
			hide();
		});
		Util.o (__btn_dowork).press (evt_doWork);
		Util.o (__btn_speed).press (evt_speedUp);
		Util.o (__btn_addRank).press (evt_addRank);

		// Stays hidden until update finds a non-empty work queue.
		__btn_speed.gameObject.SetActive(false);
		listItem.Add (1, __go_listItem1);
		listItem.Add (2, __go_listItem2);
		listItem.Add (3, __go_listItem3);
		listItem.Add (4, __go_listItem4);
		listItem.Add (5, __go_listItem5);
		listItem.Add (6, __go_listItem6);
		listItem.Add (7, __go_listItem7);
		listItem.Add (8, __go_listItem8);
		listBtem.Add (1, __go_listItemB1);
		listBtem.Add (2, __go_listItemB2);
		listBtem.Add (3, __go_listItemB3);
		Util.o (__go_listItem1.GetComponent<Button> ()).press (detial);
		Util.o (__go_listItem2.GetComponent<Button> ()).press (detial);
		Util.o (__go_listItem3.GetComponent<Button> ()).press (detial);
		Util.o (__go_listItem4.GetComponent<Button> ()).press (detial);
		Util.o (__go_listItem5.GetComponent<Button> ()).press (detial);
		Util.o (__go_listItem6.GetComponent<Button> ()).press (detial);
		Util.o (__go_listItem7.GetComponent<Button> ()).press (detial);
		Util.o (__go_listItem8.GetComponent<Button> ()).press (detial);
		Util.o (__go_listItemB1.GetComponent<Button> ()).press (detial);
		Util.o (__go_listItemB2.GetComponent<Button> ()).press (detial);
		Util.o (__go_listItemB3.GetComponent<Button> ()).press (detial);

		detailItem.Add (1, __go_detailItem1);
		detailItem.Add (2, __go_detailItem2);
		detailItem.Add (3, __go_detailItem3);
		detailItem.Add (4, __go_detailItem4);

		rankItem.Add (1, __go_rankItem1);
		rankItem.Add (2, __go_rankItem2);
		rankItem.Add (3, __go_rankItem3);
		rankItem.Add (4, __go_rankItem4);
		rankItem.Add (5, __go_rankItem5);
		rankItem.Add (6, __go_rankItem6);
		rankItem.Add (7, __go_rankItem7);
		rankItem.Add (8, __go_rankItem8);
		rankItem.Add (9, __go_rankItem9);
	}

	void evt_speedUp(GameObject go, string args){
		Sound.instance.Play ("ButtonOff");
		UIDialog.instance.show ("UI_DIALOG_SPEED_UP_CONFIRM");
		SpeedUpConfirm.instance.setData (buildId);
	}

	void evt_addRank(GameObject go, string args){
		// While the user's step equals this value, the tap is ignored and no dialog opens.
		if (UserData.instance.step == 101102) {
			return;
		}
		Sound.instance.Play ("ButtonOff");
		UIDialog.instance.show ("UI_DIALOG_ADD_RANK");
		AddRank.instance.setData (buildId);
	}

	public void show(string _buildId){
		isShow = true;
		Build.instance.Collider2D (false, false);
		buildId = _buildId;
		// BUILD is keyed by the string id; refresh ignores records whose id, as a string, does not
		// match it.
		BuildDataVo data = UserData.instance.BUILD [buildId];
		__txt_build_name.text = data.name;
		int num = data.args1;
		// Slot 1 keeps its place. With four or fewer slots, slots 2 to 5 sit at y 40 and 6 to 9 at
		// -140; with more, the rows move up to 114 and 40.
		if (num <= 4) {
			__go_rankItem2.transform.localPosition = new Vector3(__go_rankItem2.transform.localPosition.x, 40, 0);
			__go_rankItem3.transform.localPosition = new Vector3(__go_rankItem3.transform.localPosition.x, 40, 0);
			__go_rankItem4.transform.localPosition = new Vector3(__go_rankItem4.transform.localPosition.x, 40, 0);
			__go_rankItem5.transform.localPosition = new Vector3(__go_rankItem5.transform.localPosition.x, 40, 0);
			__go_rankItem6.transform.localPosition = new Vector3(__go_rankItem6.transform.localPosition.x, -140, 0);
			__go_rankItem7.transform.localPosition = new Vector3(__go_rankItem7.transform.localPosition.x, -140, 0);
			__go_rankItem8.transform.localPosition = new Vector3(__go_rankItem8.transform.localPosition.x, -140, 0);
			__go_rankItem9.transform.localPosition = new Vector3(__go_rankItem9.transform.localPosition.x, -140, 0);
		} else {
			__go_rankItem2.transform.localPosition = new Vector3(__go_rankItem2.transform.localPosition.x, 114, 0);
			__go_rankItem3.transform.localPosition = new Vector3(__go_rankItem3.transform.localPosition.x, 114, 0);
			__go_rankItem4.transform.localPosition = new Vector3(__go_rankItem4.transform.localPosition.x, 114, 0);
			__go_rankItem5.transform.localPosition = new Vector3(__go_rankItem5.transform.localPosition.x, 114, 0);
			__go_rankItem6.transform.localPosition = new Vector3(__go_rankItem6.transform.localPosition.x, 40, 0);
			__go_rankItem7.transform.localPosition = new Vector3(__go_rankItem7.transform.localPosition.x, 40, 0);
			__go_rankItem8.transform.localPosition = new Vector3(__go_rankItem8.transform.localPosition.x, 40, 0);
			__go_rankItem9.transform.localPosition = new Vector3(__go_rankItem9.transform.localPosition.x, 40, 0);
		}
		// A collectable building goes to Guide.PlantCollect instead, and none of the lists,
		// buttons or tweens below are set up.
		if (data.collect ()) {
			Guide.instance.PlantCollect(num);
			return;
		}
		// Everything is hidden first so that buttons and icons from a previously shown building do
		// not linger.
		__btn_addRank.gameObject.SetActive(false);
		foreach(int key in listItem.Keys){
			listItem[key].SetActive(false);
		}
		foreach(int key in listBtem.Keys){
			listBtem[key].SetActive(false);
		}
		//等级图标
		foreach(int key in rankItem.Keys){
			rankItem[key].SetActive(false);
			rankItem[key].transform.FindChild("Icon").gameObject.SetActive(false);
		}
		BuildVo conf = Conf.build (data.staticId);
		item.Clear ();
		item.Add (1, conf.itemId1);
		item.Add (2, conf.itemId2);
		item.Add (3, conf.itemId3);
		item.Add (4, conf.itemId4);
		item.Add (5, conf.itemId5);
		item.Add (6, conf.itemId6);
		item.Add (7, conf.itemId7);
		item.Add (8, conf.itemId8);
		int count = 0;
		// count ends as the key of the last non-empty slot scanned before the first locked one.
		// For example, with slot 1 unlocked, slot 2 locked and slot 3 filled, count is 2 and the
		// compact layout is used.
		foreach(int key in item.Keys){
			// The last slot shown picks the layout: the lists show every unlocked item up to the
			// first locked one, which shows too.
			if (item[key]>0) {
				count = key;
				if (UserData.instance.level < Conf.item(item[key]).unlock) {
					break;
				}
			}
		}
		Debug.Log ("count: "+count);
		if (count <= 3) {
			// The loop stops at the first locked item, just as the count loop does, so no key
			// above count, and hence none above 3, reaches listBtem.
			foreach(int key in item.Keys){
				if (item[key]>0) {
					listBtem[key].SetActive(true);
					// The button is renamed to the item id string.
					listBtem[key].name = item[key].ToString();
					Image icon = listBtem[key].transform.FindChild("Icon").GetComponent<Image>();
					common.Atlas.setName(icon, Conf.item(item[key]).icon, 122);
					if (UserData.instance.level >= Conf.item(item[key]).unlock) {
						listBtem[key].transform.FindChild("Mask").gameObject.SetActive(false);
					} else {
						listBtem[key].transform.FindChild("Mask").gameObject.SetActive(true);
						listBtem[key].transform.FindChild("Mask/Level").GetComponent<Text>().text = "lv." + Conf.item(item[key]).unlock;
						// Only the first locked item is shown, with its unlock level on the mask;
						// later slots stay hidden.
						break;
					}
				}
			}
		} else {
			foreach(int key in item.Keys){
				if (item[key]>0) {
					listItem[key].SetActive(true);
					listItem[key].name = item[key].ToString();
					Image icon = listItem[key].transform.FindChild("Icon").GetComponent<Image>();
					common.Atlas.setName(icon, Conf.item(item[key]).icon, 122);
					if (UserData.instance.level >= Conf.item(item[key]).unlock) {
						listItem[key].transform.FindChild("Mask").gameObject.SetActive(false);
					} else {
						listItem[key].transform.FindChild("Mask").gameObject.SetActive(true);
						listItem[key].transform.FindChild("Mask/Level").GetComponent<Text>().text = "lv." + Conf.item(item[key]).unlock;
						break;
					}
				}
			}
		}
		// Capacity tops out at 9, the number of queue slots. Below that, the add button covers the
		// next empty slot, and its price comes from roleprice(800 + args1 + 1), e.g. args1 3 reads
		// roleprice(804).
		if (data.args1 < 9) {
			__btn_addRank.gameObject.SetActive(true);
			__btn_addRank.transform.position = rankItem[data.args1+1].transform.position;
			Text price = __btn_addRank.transform.FindChild("PriceVal").GetComponent<Text>();
			price.text = Conf.roleprice(800+data.args1+1).money.ToString();
		}
		// The list slides in over 0.4 s with an overshoot, and Guide.OpenFactory runs only after
		// it lands.
		__go_list.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -15), 0.4f, false).SetEase(Ease.OutBack).OnComplete(() =>{
			Guide.instance.OpenFactory();
		});
		__go_rank.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 0.3f, false);
		refresh (data);
	}
	public void refresh(BuildDataVo data){
		// Updates for any building other than the one on show are dropped.
		if (!data.id.ToString().Equals(buildId)) {
			return;
		}
		// This relies on work.Count not exceeding args1, which evt_doWork enforces before adding a
		// job.
		for (int i=1;i<=data.args1;i++) {
			rankItem[i].SetActive(true);
			rankItem[i].transform.FindChild("Icon").gameObject.SetActive(false);
		}
		for (int i=0;i<data.work.Count;i++) {
			UnityEngine.UI.Image icon = rankItem[i+1].transform.FindChild("Icon").GetComponent<UnityEngine.UI.Image>();
			icon.gameObject.SetActive(true);
			Atlas.setName(icon, Conf.item(data.work[i]).icon);
		}
		// update redraws the same icons with their sized variants and sets the countdown state.
		update (false);
	}

	public void update(bool tween){
		// Does nothing before the first show, while buildId is still null.
		if (buildId != null) {
			BuildDataVo data = UserData.instance.BUILD [buildId];
//			若干秒后完成
			if (data.work.Count > 0) {
				__btn_speed.gameObject.SetActive(true);
				__go_cdtime.SetActive(true);
			} else {
				__go_cdtime.SetActive(false);
				__btn_speed.gameObject.SetActive(false);
			}
			__txt_cdtime.text = data.cdtime;
			for (int i=0;i<data.work.Count;i++) {
				UnityEngine.UI.Image icon = rankItem[i+1].transform.FindChild("Icon").GetComponent<UnityEngine.UI.Image>();
				icon.gameObject.SetActive(true);
				// The head of the queue gets the larger 80 variant and waiting jobs get 50.
				if (i == 0) {
					Atlas.setName(icon, Conf.item(data.work[i]).icon, 80);
				} else {
					Atlas.setName(icon, Conf.item(data.work[i]).icon, 50);
				}
				// Only the newest job animates. It starts 30 units higher at scale 1.2, and the
				// move target is read after that shift, so the icon settles back on its original y
				// at scale 1 over 0.5 s.
				if (tween && i == data.work.Count-1) {
					icon.transform.localPosition += new Vector3(0, 30, 0);
					icon.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f); 
					icon.transform.DOLocalMoveY(icon.transform.localPosition.y-30, 0.5f);
					icon.transform.DOScale(new Vector3(1, 1, 1), 0.5f);
				}
			}
		}
	}

	public void evt_doWork(GameObject go, string args){
		Sound.instance.Play ("WorkYield");
		// The queue is full once it holds args1 jobs.
		if (UserData.instance.BUILD [buildId].work.Count >= UserData.instance.BUILD [buildId].args1) {
			UIDialog.instance.tips ("生产队列满了", true);
			return;
		}
		// isUnenough stays true only if every requirement is met. data collects each shortfall,
		// e.g. 5 needed and 2 held gives 3.
		bool isUnenough = true;
		Dictionary<int, int> data = new Dictionary<int, int> ();
		foreach (int Key in expend.Keys) {
			int num = UserData.instance.itemNum (Key);
			if (num < expend [Key]) {
				isUnenough = false;
				data.Add (Key, expend [Key] - num);
			}
		}
		if (!isUnenough) {
			UIDialog.instance.show ("UI_DIALOG_UNENOUGH");
			Unenough.instance.setData (2, data);
			return;
		}
		// Only a job started on an empty queue takes a worker. The free count is parsed from the
		// status text, and the building is then given to Worker.labour.
		if (UserData.instance.BUILD [buildId].work.Count == 0) {
			if (int.Parse(UIStatus.instance.__txt_role_num.text) <= 0) {
				UIDialog.instance.tips ("没有空闲的工人啦！", true);
				return;
			}
			UserData.instance.worker++;
			UIStatus.instance.update();
			Worker.instance.labour(UserData.instance.BUILD [buildId], 2);
		}
		// Materials are deducted only after all checks pass, by adding negative amounts.
		foreach (int Key in expend.Keys) {
			UserData.instance.addItem(Key, expend[Key]*-1);
		}
		// The queue is still empty here because the job is appended below, so etime marks when the
		// first job started.
		if (UserData.instance.BUILD [buildId].work.Count == 0) {
			UserData.instance.BUILD [buildId].etime = Util.dt2time();
		}
		UserData.instance.BUILD [buildId].work.Add (selectItemId);
		UserData.instance.SetEvent (6, selectItemId, 1);
		Guide.instance.FactoryDoWork();
		// Passing true animates the icon of the job just appended.
		update (true);
	}
}
