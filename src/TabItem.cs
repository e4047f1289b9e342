/*
 * Runs a toggle tab that scales its Icon child to 1.2 when switched on and back to 1.0 when off,
 * and reports its index through selectCallback when switched on.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TabItem : MonoBehaviour
{
	private Image icon;
	public int index = 0;
	public delegate void TabItemDelegate(int index);
	/// <summary>
	/// Optional; when null, turning on skips both the sound and the report but still scales the
	/// icon.
	/// </summary>
	public TabItemDelegate selectCallback;

	// Use this for initialization
	void Awake ()
	{
		icon = transform.FindChild ("Icon").GetComponent<Image>();

		GetComponent<Toggle> ().onValueChanged.AddListener (ValueChanged);
	}

	//外部调用，设置选择
	public void selected()
	{
		//开关选中
		GetComponent<Toggle> ().isOn = true;
		//放大
		icon.transform.DOScale (new Vector3(1.2f,1.2f,1.2f), 0.3f).SetEase (Ease.OutBack);

	}


	//事件响应
	private void ValueChanged(bool state)
	{
		// A Toggle raises onValueChanged when isOn changes in code too, so selected() also
		// triggers this callback and the report.
		if (state) {
			if(selectCallback != null) {
				//音效
				Sound.instance.Play("ButtonOn");
				selectCallback (index);
			}
			icon.transform.DOScale (new Vector3(1.2f,1.2f,1.2f), 0.3f).SetEase (Ease.OutBack);
		} else {
			icon.transform.DOScale (new Vector3(1.0f,1.0f,1.0f), 0.3f).SetEase (Ease.OutBack);
		}
	}
}
