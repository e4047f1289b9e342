/*
 * A selectable avatar cell: setData shows avatar number index and hides the selection marker. A
 * click hands index to Info.instance.setPhoto, and pressing shrinks the content to 0.95 over 0.3 s
 * until release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UIPhotoItem : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler{

	public Image __img_photo, __img_display;

	public RectTransform __rect_content;
	
	private int index;

	public void setData(int _index){
		index = _index;
		Tools.setAvatar ( __img_photo,index );
		toggle (false);
	}

	public void toggle(bool state){
		__img_display.gameObject.SetActive (state);
	}
	
	public void OnPointerClick(PointerEventData data)
	{
		Info.instance.setPhoto (index);
	}
	
	public void OnPointerDown(PointerEventData data)
	{
		__rect_content.DOScale(new Vector3(0.95f,0.95f,0.95f),0.3f);
	}
	
	public void OnPointerUp(PointerEventData data)
	{
		__rect_content.DOScale(new Vector3(1,1,1),0.3f);
	}

}
