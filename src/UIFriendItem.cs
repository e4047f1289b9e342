/*
 * One friend card: setData copies a user's fields out of JSON and fills the labels and images. A
 * click calls Util.Go with the user id in mode 1, or otherwise opens the user detail dialog filled
 * from the stored fields. Press and release scale the content down and back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using LitJson;

public class UIFriendItem : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, ISelectHandler {
	
	public RectTransform __rect_content;
	public Image __img_vip;
	public Image __img_avatar;
	public Image __img_gender;
	public Text __txt_lv;
	public Text __txt_nickname;

	private int mode;
	private int userId;
	private int gender;
	private int avatar;
	private int lv;
	private int vip;
	private int comp;
	private string nickname;
	private string sign;

	/// <summary>
	/// Each numeric field is read through ToString and int.Parse, so a missing key or non-numeric
	/// value throws before any label is set.
	/// </summary>
	public void setData( JsonData data, int _mode ) {
		mode = _mode;
		userId = int.Parse( data["userId"].ToString() );
		gender = int.Parse( data["gender"].ToString() );
		avatar = int.Parse( data["avatar"].ToString() );
		lv = int.Parse( data["level"].ToString() );
		vip = int.Parse( data["vip"].ToString() );
		comp = int.Parse( data["buildCount"].ToString() );
		nickname = data["nickname"].ToString();
		sign = data["sign"].ToString();
		
		__txt_nickname.text = nickname;
		__txt_lv.text = data["level"].ToString();
		Tools.setVip( __img_vip, vip );
		Tools.setGender( __img_gender, gender );
		Tools.setAvatar( __img_avatar, avatar );
	}

	public void OnSelect(BaseEventData data) {
		// Selecting the card stops any drag in progress on UITouchArea.
		UITouchArea.instance.stopDrag();
	}

	public void OnPointerClick(PointerEventData data) {

		if (mode == 1) {
			Util.Go(userId);
		} else {
			// Any mode other than 1 shows the dialog first, then passes it every stored field.
			UIDialog.instance.show( UIDialog.USER_DETAIL );
			UserDetail.instance.setData( userId, gender, avatar, lv, vip, comp, nickname, sign );
		}

	}

	public void OnPointerDown(PointerEventData data) {
		// The card shrinks to 95% over 0.3 s on press, and OnPointerUp tweens it back to full
		// size.
		__rect_content.DOScale( new Vector3(0.95f, 0.95f, 0.95f), 0.3f );
	}
	
	public void OnPointerUp(PointerEventData data) {
		__rect_content.DOScale( new Vector3(1f, 1f, 1f), 0.3f );

	}

}
