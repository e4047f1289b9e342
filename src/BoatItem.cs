/*
 * One card in the boat list. setData fills it from UserData.BOAT and the boat config, and
 * doDisplay or unDisplay switch between the shown and normal looks and set the action label. A tap
 * on the card or on its button selects the boat when the viewed user is the session user, and
 * otherwise asks UIBoat to berth it. Pointer down scales the content to 95% over 0.3 seconds, and
 * pointer up scales it back.
 */
using UnityEngine;
using UnityEngine.UI;
using libs.log;
using DG.Tweening;
using UnityEngine.EventSystems;

public class BoatItem : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler{

	public Image	__img_normalBg;
	public Image	__img_activeBg;
	public Image	__img_selected;
	public Image 	__img_icon;
	public Text 	__txt_name;
	public Text 	__txt_cdtime;
	public Text 	__txt_gold;
	public Text 	__txt_exp;
	public GameObject	__bg_berth;
	public Button	__btn_display;
	public Text		__txt_display;
	public RectTransform __rect_content;

	private int id;
	private int boatId;

	public void setData(int _id) {
		id = _id;
		boatId = int.Parse (UserData.instance.BOAT[id]["boatId"].ToString());
		entity.BoatVo boat = Conf.boat (boatId);
		common.Atlas.setName (__img_icon, boat.iconphoto, 150f);
		__txt_name.text = boat.name;
		__txt_cdtime.text = Util.sec2cd (boat.cdtime);
		__txt_gold.text = boat.gold.ToString ();
		__txt_exp.text = boat.exp.ToString ();

		// Each call adds another listener, so a second setData on the same item makes one press
		// run evt_do_display twice.
		Util.o (__btn_display).press (evt_do_display);
	}

	//展示
	public void doDisplay() {
		__img_selected.gameObject.SetActive (true);
		__img_normalBg.gameObject.SetActive (false);
		__img_activeBg.gameObject.SetActive (true);
		__bg_berth.SetActive (false);
		// In the user's own view, a status above zero shows the berth background with the same
		// label in both looks; otherwise the label depends on the look. In another user's view the
		// label is always the berth text.
		if (Const.Session.userId == Const.Session.viewId) {
			if (int.Parse (UserData.instance.BOAT [id] ["status"].ToString ()) > 0) {
				__txt_display.text = "跟 踪";
				__bg_berth.SetActive (true);
			} else {
				__txt_display.text = "取 消";
			}
		} else {
			__txt_display.text = "停 船";
		}
	}

	//取消展示
	public void unDisplay() {
		__img_selected.gameObject.SetActive (false);
		__img_normalBg.gameObject.SetActive (true);
		__img_activeBg.gameObject.SetActive (false);
		__bg_berth.SetActive (false);
		if (Const.Session.userId == Const.Session.viewId) {
			if (int.Parse (UserData.instance.BOAT [id] ["status"].ToString ()) > 0) {
				__txt_display.text = "跟 踪";
				__bg_berth.SetActive (true);
			} else {
				__txt_display.text = "展示船只";
			}
		} else {
			__txt_display.text = "停 船";
		}
	}

	void evt_do_display(GameObject go, string args) {
		if (Const.Session.userId == Const.Session.viewId) {
			Boat.instance.select (id);
		} else {
			UIBoat.instance.berth(id.ToString());
		}
	}

	public void OnPointerClick (PointerEventData data) {
		if (Const.Session.userId == Const.Session.viewId) {
			Boat.instance.select (id);
		} else {
			UIBoat.instance.berth(id.ToString());
		}
	}

	public void OnPointerDown(PointerEventData data) {
		__rect_content.DOScale (new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
	}

	public void OnPointerUp(PointerEventData data){
		__rect_content.DOScale (new Vector3(1f, 1f, 1f), 0.3f);
	}
}
