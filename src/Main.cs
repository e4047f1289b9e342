/*
 * Wires two buttons to calls on the current Android activity, which is reached through
 * UnityPlayer: each click first shows a pending message in its text, then calls the activity's
 * Login or Pay method. The two public callbacks replace that text with the string they receive.
 */
using UnityEngine;
using UnityEngine.UI;

public class Main : MonoBehaviour {

 public Button __btn_login;
 public Button __btn_pay;
 public Text __txt_login;
 public Text __txt_pay;

 void Start () {

  __btn_login.onClick.AddListener (delegate() {
   __txt_login.text = "call login ...";
   AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
   AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");
   jo.Call ("Login", "Main");
  });

  __btn_pay.onClick.AddListener (delegate() {
   __txt_pay.text = "call pay ...";
   AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
   AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");
   // Both arguments are passed as strings, including the amount.
   jo.Call ("Pay", "Main", "15");
  });

 }

 public void LoginCallback (string msg) {
  __txt_login.text = msg;
 }

 public void PayCallback (string msg) {
  __txt_pay.text = msg;
 }

}
