/*
 * Lets code attach click, down and up handlers to a UI object. Get finds or adds the object's
 * single listener. Each pointer override passes the object itself to its delegate and does nothing
 * while that delegate is unset.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Pointer click, down and up on an object, handed to delegates. One listener per object.
/// </summary>
public class EventTriggerListener : EventTrigger
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;
    public VoidDelegate onDown;
    public VoidDelegate onUp;

    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        // Reuses the existing listener, so assigning onClick replaces any earlier handler.
        if (listener == null)
            listener = go.AddComponent<EventTriggerListener>();
        return listener;
    }

    public static EventTriggerListener Get(Transform transform)
    {
        return Get(transform.gameObject);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
            onClick(gameObject);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null)
            onDown(gameObject);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null)
            onUp(gameObject);
    }
}
