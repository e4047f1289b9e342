/*
 * Shows a tip line on the login screen and hides it later.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class Enter {

    /// <summary>
    /// 显示提示文字，两秒后隐藏
    /// </summary>
    public void tips(string msg)
    {
        __txt_tips.gameObject.SetActive(true);
        __txt_tips.FindChild("Text").GetComponent<Text>().text = msg;
        // A pending earlier hide is not cancelled.
        Invoke("fp", 2f);
    }
}
