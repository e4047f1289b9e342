// Stand-in for Unity's Android bridge (AndroidJavaClass/AndroidJavaObject) and for the host activity behind
// "com.unity3d.player.UnityPlayer".currentActivity: the platform's sign-in, billing and exit. Replies go back by
// name on the next frame, as UnitySendMessage(objectName, method, message) does. Sign-in answers that no user is
// signed in; billing answers unpaid unless a test sets EngineHost.BillingPays.
using System;

namespace UnityEngine {
    public class AndroidJavaObject {
        internal readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args) {
            if (className != "currentActivity") {
                Debug.LogWarning("AndroidJavaObject " + className + "." + methodName + ": no such Java method");
                return;
            }
            string target = args.Length > 0 ? Convert.ToString(args[0]) : null;
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            switch (methodName) {
                case "Login":
                    // "message|userId|time|result": result 0 is a signed-in user.
                    Reply(target, "LoginCallback", "no signed-in user|0|" + now + "|1");
                    break;
                case "Pay":
                    string amount = args.Length > 1 ? Convert.ToString(args[1]) : "0";
                    bool paid = EngineHost.BillingPays;
                    Reply(target, "PayCallback", (paid ? "paid" : "not paid") + "|" + amount + "|" + now + "|" + (paid ? 0 : 1));
                    break;
                case "Exit":
                    Application.Quit();
                    break;
                default:
                    Debug.LogWarning("currentActivity." + methodName + ": not available on this platform");
                    break;
            }
        }

        static void Reply(string target, string method, string message) {
            EngineHost.Post(delegate { EngineHost.SendMessage(target, method, message); });
        }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName) {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject("currentActivity");
            throw new Exception("java.lang.NoSuchFieldError: " + className + "." + fieldName);
        }
    }
}
