/*
 * Scrollable list of characters with typeId 1, one RoleItem card each. Enabling the dialog
 * rebuilds every card through display, which then reselects the remembered id. select shows that
 * character's first two bonuses and moves the highlight, and RoleItem.setActive also changes the
 * player's avatar. Update periodically hides cards that are outside the scroll viewport.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

namespace dialog {
	public class Role : UIDialogBase {

		public static Role instance = null;
		public GameObject __go_scroll;
		public GameObject __go_content;
		public GameObject __go_item;
		public GameObject __go_loading;
		public Text __txt_args1;
		public Text __txt_args2;
		public Text   __txt_roleNum;

		private RectTransform rectTransform;

		/// <summary>
		/// Maps each role id to its card. display rebuilds it, and select and Update read it.
		/// </summary>
		private Dictionary<int , RoleItem> elemList = new Dictionary<int , RoleItem> ();

		/// <summary>
		/// Id of the highlighted card. Awake replaces the default with the player's roleStyle, and
		/// the value persists across reopenings.
		/// </summary>
		public  int selected = 100;
		
		void Awake () {
			instance = this;

			Util.o (__btn_close).press(evt_hide_window , "UI_DIALOG_ROLE");
			rectTransform = __go_scroll.GetComponent<RectTransform> ();
			selected = UserData.instance.roleStyle;
		}

		public void update() {
			__txt_roleNum.text = UserData.instance.workerCount.ToString ();
		}
		
		private void evt_hide_window(GameObject go , string args){
			__go_content.SetActive ( false );
			evt_hide_dialog ( go , args );
		}
		
		void OnEnable () {
			__go_content.SetActive ( false );
			__go_loading.SetActive ( true );
			display ();
		}

		private float updateDelay;

		void Update () {
			// About every 0.1 seconds, each card stays active only if its horizontal offset from
			// the scroll rect's pivot is under one viewport width. For example, with width 600, a
			// card at local x -700 is hidden. Inactive cards still move with their parent, so they
			// reappear when scrolled back into range.
			if (updateDelay > 0.1f) {
				updateDelay = 0f;
				foreach (int id in elemList.Keys) {
					bool isIn = Mathf.Abs (rectTransform.InverseTransformPoint (elemList [id].transform.position).x) < rectTransform.rect.width;
					
					if (isIn != elemList [id].gameObject.activeSelf) {
						elemList [id].gameObject.SetActive (isIn);
					}
				}
			}
			updateDelay += Time.deltaTime;
		}

		public void select(int id) {
			Sound.instance.Play ("ButtonOff");

			List<KeyValuePair<string, int>> t = new List<KeyValuePair<string, int>> ();
			
			// Unknown ids return before any label or highlight changes.
			if ( Conf.role (id) == null) {
				return ;
			}

			if (Conf.role (id).taskExp > 0) {
				t.Add (new KeyValuePair<string , int>("任务经验" , Conf.role (id).taskExp));
			}
			
			if (Conf.role (id).taskGold > 0) {
				t.Add (new KeyValuePair<string , int>("任务金币" , Conf.role (id).taskGold));
			}
			
			if (Conf.role (id).sellExp > 0) {
				t.Add (new KeyValuePair<string , int>("售卖经验" , Conf.role (id).sellExp));
			}
			
			if (Conf.role (id).sellGold > 0) {
				t.Add (new KeyValuePair<string , int>("售卖金币" , Conf.role (id).sellGold));
			}
			
			if (Conf.role (id).yieldExp > 0) {
				t.Add (new KeyValuePair<string , int>("生产经验" , Conf.role (id).yieldExp));
			}

			if (Conf.role (id).yieldTime > 0) {
				t.Add (new KeyValuePair<string , int>("生产时间" , Conf.role (id).yieldTime));
			}

			__txt_args1.text = "无加成";
			__txt_args2.text = "无加成";
			// With exactly one nonzero bonus, the second label keeps "无加成".
			if (t.Count > 0) {
				__txt_args1.text = t[0].Key + "+" + t[0].Value + "%";
			}
			if (t.Count > 1) {
				__txt_args2.text = t[1].Key + "+" + t[1].Value + "%";
			}

			// A previous id with no item in the list is skipped; when the new id has none, the
			// lookup throws and is logged instead of aborting; selected is still updated.
			try {
				if (elemList.ContainsKey (selected)) {
					elemList[selected].unActive ( );
				}
				elemList[id].setActive ( );
			} catch(KeyNotFoundException e) {
				Debug.LogWarning ("e: " + e);
			}
			selected = id;
		}
		
		private void display() {
			elemList.Clear ();
			// Destroy takes effect at the end of the frame, so the old children linger until then.
			// elemList is already cleared, so Update no longer touches them.
			for (int i = 0; i < __go_content.transform.childCount; i++) {
				Destroy (__go_content.transform.GetChild (i).gameObject);
			}

			Dictionary<int ,entity.RoleVo> data = new Dictionary<int, entity.RoleVo>();
			Dictionary<int ,entity.RoleVo> locked = new Dictionary<int, entity.RoleVo>();
			foreach (int id in libs.core.BaseEntity<entity.RoleVo>.list.Keys) {
				if (libs.core.BaseEntity<entity.RoleVo>.list [id].typeId == 1) {
					if ( UserData.instance.ROLE.ContainsKey (id) ) {
						data.Add (id , libs.core.BaseEntity<entity.RoleVo>.list [id]);
					} else {
						locked.Add (id , libs.core.BaseEntity<entity.RoleVo>.list [id]);
					}
				}
			}
			// Locked roles are inserted after all owned ones, so owned cards are added to the
			// layout first.
			foreach (int id in locked.Keys) {
				data.Add (id , locked[id]);
			}
			
			Debug.Log("data.Count: " + data.Count);
			float width = __go_item.GetComponent<RectTransform> ().rect.width;
			// Content width is card width times the count, and each card sits at width times its
			// index. For example, with 300-wide cards the third card is at x 600.
			__go_content.GetComponent<RectTransform> ().sizeDelta = new Vector2 (width * data.Count, 0);
			int count = 0;
			foreach (int id in data.Keys) {
				GameObject go = GameObject.Instantiate(__go_item) as GameObject;
				go.name = id.ToString ();
				RoleItem item = go.GetComponent<RoleItem> ();
				item.setData(id);
				if ( UserData.instance.ROLE.ContainsKey (id) ) {
					item.unlock ();
				} else {
					item.setlock ();
				}
				go.transform.SetParent(__go_content.transform);
				go.transform.localPosition = new Vector3(width * count , 0 , 0);
				go.transform.localScale = __go_item.transform.localScale;
				count++;

				elemList.Add (id, item);
			}

			// Reselecting here applies the highlight to the fresh cards, which also calls
			// changeAvatar with the same id.
			select (selected);

			__go_loading.SetActive (false);
			__go_content.SetActive (true);
		}
	}
}
