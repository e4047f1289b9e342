/*
 * Scales the Icon child of a toggle to 1.2 when switched on and back to 1.0 when off, with the
 * same easing as the main tab but no callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TabItemChild : MonoBehaviour
{
	private Image icon;

	// Use this for initialization
	void Start ()
	{
		// The listener is added in Start, so a change made before Start is not animated.
		icon = transform.FindChild ("Icon").GetComponent<Image>();
		GetComponent<Toggle> ().onValueChanged.AddListener (OnSelect);
	}

	public void OnSelect(bool state)
	{
		if (state) {
			icon.transform.DOScale (new Vector3 (1.2f, 1.2f, 1.2f), 0.3f).SetEase (Ease.OutBack);
		} else {
			icon.transform.DOScale (new Vector3(1.0f,1.0f,1.0f), 0.3f).SetEase (Ease.OutBack);
		}
	}
}
