// Stand-in for NGUI's UIEventListener and UIEventTrigger: components that turn the UI messages
// a GameObject receives (OnClick, OnPress, OnDrag ...) into delegates and event lists.
using System.Collections.Generic;
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public VectorDelegate onDrag;

    private void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    private void OnPress(bool isPressed)
    {
        if (onPress != null)
        {
            onPress(gameObject, isPressed);
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (onDrag != null)
        {
            onDrag(gameObject, delta);
        }
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}

public class UIEventTrigger : MonoBehaviour
{
    // Unity gives an instantiated copy its own lists; the copy must not share the original's.
    internal override Component CloneFor(GameObject owner)
    {
        UIEventTrigger c = (UIEventTrigger)base.CloneFor(owner);
        c.onClick = new List<EventDelegate>(onClick);
        return c;
    }

    public static UIEventTrigger current;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    private void OnClick()
    {
        current = this;
        EventDelegate.Execute(onClick);
        current = null;
    }
}
