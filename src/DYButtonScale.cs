/*
 * Gives a UI element press feedback with DOTween: pointer down tweens its RectTransform to 0.95
 * scale over 0.3 seconds and pointer up tweens it back to 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
public class DYButtonScale : MonoBehaviour,
IPointerDownHandler,
IPointerUpHandler
{
    private RectTransform __rect_content;
    void Awake()
    {
        __rect_content = GetComponent<RectTransform>();
    }
    public void OnPointerDown(PointerEventData data)
    {
        __rect_content.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f);
    }
    public void OnPointerUp(PointerEventData data)
    {
        __rect_content.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.3f);
    }

}
