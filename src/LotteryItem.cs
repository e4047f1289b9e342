/*
 * Prize card in the lottery scroll list. setData fills the icon, name and count from the prize
 * config using the dialog's getIcon. Pressing a card shrinks its content to 95% and releasing it
 * restores full size.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using common;

public class LotteryItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public Image __img_icon;
    public Text __txt_name;
    public Text __txt_num;
    public RectTransform __rect_content;

    public void setData (int id) {
        entity.LotteryVo vo = Conf.lottery(id);
        string icon = Lottery.instance.getIcon(vo);
        __img_icon.setName(icon, 110f);
        __txt_name.text = vo.itemName;
        __txt_num.text = "x" + vo.itemNum;
    }

    public void OnPointerDown (PointerEventData data) {
        __rect_content.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
    }

    public void OnPointerUp (PointerEventData data) {
        __rect_content.DOScale(new Vector3(1, 1, 1), 0.3f);
    }
}
