using UnityEngine;

/// <summary>
/// The platform SDK of the Android host activity (more games, exit, share, pay). Calls name this
/// object, and the host answers on it by name: PayCallback(string) hands the result to the payer.
/// </summary>
public class SDK : MonoBehaviour
{
    public delegate void PayDelegate(string msg);

    public static SDK instance = null;

    private PayDelegate payCallback = null;

    void Awake()
    {
        instance = this;
    }

    private AndroidJavaObject activity()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        return jc.GetStatic<AndroidJavaObject>("currentActivity");
    }

    public void More()
    {
        activity().Call("More", gameObject.name);
    }

    public void Exit()
    {
        activity().Call("Exit", gameObject.name);
    }

    public void Share(string title, string imagePath)
    {
        activity().Call("Share", gameObject.name, title, imagePath);
    }

    public void Pay(string money, PayDelegate callback)
    {
        payCallback = callback;
        activity().Call("Pay", gameObject.name, money);
    }

    public void PayCallback(string msg)
    {
        if (payCallback != null)
            payCallback(msg);
    }
}
