/*
 * Card for one character in the role list. setData collects the character's nonzero bonuses in a
 * fixed order: task exp, task gold, sell exp, sell gold, yield exp, yield time. It shows the first
 * two with icons and sets the portrait. setActive and unActive swap the highlight, and setActive
 * also changes the player's avatar to this id. setlock and unlock toggle the lock overlay.
 * Releasing the pointer on an owned character asks the role dialog to select it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class RoleItem : MonoBehaviour , IPointerDownHandler, IPointerUpHandler {

	public Text __txt_name;
	public Text __txt_args1;
	public Text __txt_args2;
	public Image __img_icon;
	public Image __img_active_bg;
	public Image __img_normal_bg;
	public Image __img_lock;
	public Image __img_selected;
	public Image __img_mask;
	public Transform __tran_pro1;
	public Transform __tran_pro2;
	public RectTransform __rect_content;

	private int id;

	public void setData(int _id) {
		id = _id;
		entity.RoleVo role = Conf.role (id);
		__txt_name.text = role.name;

		// Each entry holds a label, then a pair of the icon child's name under the bonus slot and
		// the percent. The order of the checks below decides which two bonuses appear.
		List<KeyValuePair<string , KeyValuePair<string , int>>> t = new List<KeyValuePair<string , KeyValuePair<string , int>>> ();

		if (Conf.role (id).taskExp > 0) {
			t.Add (new KeyValuePair<string , KeyValuePair<string , int>>("任务经验" , new KeyValuePair<string , int> ("expIcon" , Conf.role (id).taskExp)));
		}
		
		if (Conf.role (id).taskGold > 0) {
			t.Add (new KeyValuePair<string , KeyValuePair<string , int>>("任务金币" , new KeyValuePair<string , int> ("goldIcon" , Conf.role (id).taskGold)));
		}

		if (Conf.role (id).sellExp > 0) {
			t.Add (new KeyValuePair<string , KeyValuePair<string , int>>("售卖经验" , new KeyValuePair<string , int> ("expIcon" , Conf.role (id).sellExp)));
		}
		
		if (Conf.role (id).sellGold > 0) {
			t.Add (new KeyValuePair<string , KeyValuePair<string , int>>("售卖金币" , new KeyValuePair<string , int> ("sellIcon" , Conf.role (id).sellGold)));
		}

		if (Conf.role (id).yieldExp > 0) {
			t.Add (new KeyValuePair<string , KeyValuePair<string , int>>("生产经验" , new KeyValuePair<string , int> ("expIcon" , Conf.role (id).yieldExp)));
		}

		if (Conf.role (id).yieldTime > 0) {
			t.Add (new KeyValuePair<string , KeyValuePair<string , int>>("生产时间" , new KeyValuePair<string , int> ("timeIcon" , Conf.role (id).yieldTime)));
		}

		__txt_args1.text = "无加成";
		__txt_args2.text = "无加成";
		// A character with one nonzero bonus shows it first and keeps "无加成" second.
		if (t.Count > 0) {
			// FindChild activates the child named by the entry's icon key, such as "goldIcon" for
			// task gold. If no such child exists, FindChild returns null and this line throws.
			__tran_pro1.FindChild(t[0].Value.Key).gameObject.SetActive (true);
			__txt_args1.text = t[0].Key + "+" + t[0].Value.Value + "%";
		}
		if (t.Count > 1) {
			__tran_pro2.FindChild(t[1].Value.Key).gameObject.SetActive (true);
			// Only the second slot writes production time with a minus sign. For example, taskGold
			// 5 and yieldTime 10 give "任务金币+5%" and "生产时间-10%".
			if (t[1].Key.Equals("生产时间")) {
				__txt_args2.text = t[1].Key + "-" + t[1].Value.Value + "%";
			} else {
				__txt_args2.text = t[1].Key + "+" + t[1].Value.Value + "%";
			}
		}

		common.Atlas.setName (__img_icon, role.icon, 140);
	}

	public void setActive() {
		__img_active_bg.gameObject.SetActive (true);
		__img_selected.gameObject.SetActive (true);
		__img_normal_bg.gameObject.SetActive (false);
		UserData.instance.changeAvatar (id);
	}

	public void unActive() {
		__img_active_bg.gameObject.SetActive (false);
		__img_selected.gameObject.SetActive (false);
		__img_normal_bg.gameObject.SetActive (true);
	}

	public void setlock () {
		__img_lock.gameObject.SetActive (true);
		__img_mask.gameObject.SetActive (true);
	}

	public void unlock () {
		__img_lock.gameObject.SetActive (false);
		__img_mask.gameObject.SetActive (false);
	}

	public void OnPointerDown(PointerEventData data) {
		__rect_content.DOScale (new Vector3(0.95f,0.95f,0.95f) , 0.3f);
	}

	public void OnPointerUp(PointerEventData data) {
		// Locked characters still play the press tween but are never selected, because only ids in
		// the owned ROLE map reach select.
		if ( UserData.instance.ROLE.ContainsKey (id) ) {
			dialog.Role.instance.select(id);
		}
		__rect_content.DOScale (new Vector3(1f,1f,1f) , 0.3f);
	}
}
