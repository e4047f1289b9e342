/*
 * Holds one friend or player tile. setData stores the profile values and shows nickname, level,
 * VIP, gender and avatar. A click opens the user detail dialog with the same stored values in the
 * same order. Pressing scales the tile to 95% and release restores full size, each over 0.3 s.
 */
using dialog;
using entity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class FriendItem : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {
    public Text __txt_lv;
    public Text __txt_nickname;
    public Image __img_gender;
    public Image __img_avatar;
    public Image __img_vip;

    int userId;
    int gender;
    int avatar;
    int lv;
    int vip;
    /// <summary>
    /// Only passed on to UserDetail; Friend fills it from the reply's buildCount.
    /// </summary>
    int comp;
    string nickname;
    string sign;
    public RectTransform __rect_content;

    public void setData(int id, int _gender, int _avatar, int _lv, int _vip, int _comp, string _nickname, string _sign) {
        userId = id;
        gender = _gender;
        avatar = _avatar;
        lv = _lv;
        vip = _vip;
        comp = _comp;
        nickname = _nickname;
        sign = _sign;
        __txt_nickname.text = nickname;
        __txt_lv.text = lv.ToString();
        Tools.setVip(__img_vip, vip);
        Tools.setGender(__img_gender, gender);
        Tools.setAvatar(__img_avatar, avatar);
    }

    public void OnPointerClick(PointerEventData data) {
        UIDialog.instance.show("UI_DIALOG_USER_DETAIL");
        UserDetail.instance.setData(userId, gender, avatar, lv, vip, comp, nickname, sign);
    }

    public void OnPointerDown(PointerEventData data) {
        __rect_content.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
    }

    public void OnPointerUp(PointerEventData data) {
        __rect_content.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
    }
}
