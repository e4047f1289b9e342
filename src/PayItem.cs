/*
 * Shows one shop entry built from the pay config record for an id, and starts a payment from its
 * button. setData stores the id and sets the prices, badges and icon. evt_do_pay looks the record
 * up again by that stored id, so setData must run before the button is used. When the SDK calls
 * back, the diamond balance is reloaded whatever the reply holds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using UnityEngine.EventSystems;

public class PayItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	public Button __btn_pay;
	public Text   __txt_pay;
	public Image __img_recommend;
	public Image __img_firstdouble;
	public Image __img_timelimit;
	public Image __img_icon1;
	public Image __img_icon2;
	public Image __img_icon3;
	public Image __img_icon4;
	public Text __txt_price1;
	public Text __txt_price2;
	public Image __img_attach;
	public GameObject __go_tips;
	public RectTransform __rect_content;

	private int id;

	public void setData(int _id) {
		id = _id;

		entity.PayVo item = Conf.pay (id);
		__txt_price1.text =  item.getPrice.ToString ();
		// Only a positive giveNum shows the bonus badge, so 60 gives "+60". Otherwise the badge
		// hides and the text is cleared.
		if (item.giveNum > 0) {
			__img_attach.gameObject.SetActive (true);
			__txt_price2.text = "+" + item.giveNum;
		} else {
			__img_attach.gameObject.SetActive (false);
			__txt_price2.text = string.Empty;
		}

		if (item.isRecommend > 0
		    || item.firstDouble > 0
		    || item.isLimit > 0) {
			__go_tips.SetActive (true);

			// Every badge is hidden first, then each positive flag re-enables its own, so several
			// badges can show at once.
			__img_recommend.gameObject.SetActive (false);
			__img_firstdouble.gameObject.SetActive (false);
			__img_timelimit.gameObject.SetActive (false);

			if (item.isRecommend > 0) {
				__img_recommend.gameObject.SetActive (true);
			} 
			if (item.firstDouble > 0) {
				__img_firstdouble.gameObject.SetActive (true);
			} 
			if (item.isLimit > 0) {
				__img_timelimit.gameObject.SetActive (true);
			}

		} else {
			__go_tips.SetActive (false);
		}

		// At most one icon is re-enabled, by exact name match. An unmatched name leaves all four
		// hidden.
		__img_icon1.gameObject.SetActive (false);
		__img_icon2.gameObject.SetActive (false);
		__img_icon3.gameObject.SetActive (false);
		__img_icon4.gameObject.SetActive (false);
		if (item.icon.Equals ("zuanshishouchong")) {
			__img_icon1.gameObject.SetActive (true);
		} else if (item.icon.Equals ("zuanshida")) {
			__img_icon2.gameObject.SetActive (true);
		} else if (item.icon.Equals ("zuanshi2")) {
			__img_icon3.gameObject.SetActive (true);
		} else if (item.icon.Equals ("zuanshi3")) {
			__img_icon4.gameObject.SetActive (true);
		}

		Util.o(__btn_pay).press (evt_do_pay);

		// The button label comes from money, which is a separate field from the getPrice figure in
		// the price text.
		__txt_pay.text = item.money + "元";
	}

	private void evt_do_pay(GameObject go , string args) {
		Sound.instance.Play ("ButtonOn");
		entity.PayVo item = Conf.pay(id);
		SDK.instance.Pay (item.money.ToString(), PayCallback);
	}

	private void PayCallback(string args) {
		UserData.instance.reloadDiamond ();
	}

	public void OnPointerDown (PointerEventData data) {
		__rect_content.DOScale (new Vector3(0.95f,0.95f,0.95f) , 0.3f);
	}
	
	public void OnPointerUp (PointerEventData data) {
		__rect_content.DOScale (new Vector3(1f,1f,1f) , 0.3f);
	}
}
