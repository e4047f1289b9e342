/*
 * Sets and shows the shared dialog tip text.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class UIDialog {

	/// <summary>
	/// 显示提示文字；flag 为 true 时两秒后自动隐藏
	/// </summary>
	public void tips( string txt, bool flag ){
		__go_txt_tips.SetActive( true );
		__go_txt_tips.transform.FindChild("Text").GetComponent<Text>().text = txt;
		// When flag is false, no hide is scheduled and the text stays shown.
		if( flag ){
			Invoke( "hideTxtTips", 2f );
		}
	}
}
