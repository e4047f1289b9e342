// Stand-in for NGUI (its types live in the global namespace), written from the callers in src/: event
// listeners the start fires for taps on map objects, drag-camera markers, UICamera.currentCamera, the
// UITweener family (running on Update over real time, calling onFinished at the end of a single run) and
// UITexture. src/AnimationOrTween declares NGUI's enums.
using System.Collections.Generic;
using UnityEngine;

public class UIEventListener : MonoBehaviour {
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;

    // The listener of `go`, added on the first call.
    public static UIEventListener Get(GameObject go) {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

public class UIDraggableCamera : MonoBehaviour {
    // Moves the camera against a drag of `delta` screen pixels, so the map stays under the finger.
    public void Drag(Vector2 delta) {
        transform.position -= (Vector3)delta * (2 * GetComponent<Camera>().orthographicSize / Screen.height);
    }
}

public class UIDragCamera : MonoBehaviour {
    public UIDraggableCamera draggableCamera;

    // NGUI's drag message: the finger pressed on this object moved by `delta` screen pixels.
    public void OnDrag(Vector2 delta) {
        if (enabled && draggableCamera != null) draggableCamera.Drag(delta);
    }
}

public class UICamera : MonoBehaviour {
    static Camera mCurrentCamera;

    // The camera of the current touch: the main camera unless one was set.
    public static Camera currentCamera {
        get { return mCurrentCamera != null ? mCurrentCamera : Camera.main; }
        set { mCurrentCamera = value; }
    }
}

public class UITexture : MonoBehaviour {
    public Texture mainTexture;
    public Rect uvRect = new Rect(0, 0, 1, 1);
}

public class EventDelegate {
    public delegate void Callback();

    readonly Callback mCallback;

    public EventDelegate(Callback call) { mCallback = call; }

    // Adds `callback` unless the list holds it already.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback) {
        foreach (EventDelegate del in list)
            if (del.mCallback == callback) return del;
        EventDelegate added = new EventDelegate(callback);
        list.Add(added);
        return added;
    }

    public static bool IsValid(List<EventDelegate> list) {
        foreach (EventDelegate del in list)
            if (del.mCallback != null) return true;
        return false;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback) {
        return list.RemoveAll(del => del.mCallback == callback) > 0;
    }

    internal static void Execute(List<EventDelegate> list) {
        foreach (EventDelegate del in list.ToArray())
            if (del.mCallback != null) del.mCallback();
    }
}

public abstract class UITweener : MonoBehaviour {
    public enum Style { Once, PingPong }

    public Style style = Style.Once;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;

    public void ResetToBeginning() {
        mFactor = 0;
        OnUpdate(0);
    }

    void Update() {
        mFactor += duration > 0 ? Time.deltaTime / duration : 1f;
        if (style == Style.Once) {
            if (mFactor < 1f) {
                OnUpdate(mFactor);
                return;
            }
            mFactor = 1f;
            OnUpdate(1f);
            enabled = false;
            EventDelegate.Execute(onFinished);
            return;
        }
        mFactor %= 2f;
        OnUpdate(mFactor > 1f ? 2f - mFactor : mFactor);
    }

    // Sets the tweened value at `factor` (0 = from, 1 = to).
    protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener {
    public Vector3 from, to;

    protected override void OnUpdate(float factor) {
        transform.localPosition = new Vector3(from.x + (to.x - from.x) * factor, from.y + (to.y - from.y) * factor, from.z + (to.z - from.z) * factor);
    }
}

public class TweenScale : UITweener {
    public Vector3 from = new Vector3(1, 1, 1), to = new Vector3(1, 1, 1);

    protected override void OnUpdate(float factor) {
        transform.localScale = new Vector3(from.x + (to.x - from.x) * factor, from.y + (to.y - from.y) * factor, from.z + (to.z - from.z) * factor);
    }
}

// Fades a widget; the stand-in draws nothing, so only the timing runs.
public class TweenAlpha : UITweener {
    protected override void OnUpdate(float factor) { }
}
