// Stand-in for NGUI's UIProgressBar, UISlider and UIScrollBar: a 0..1 value that raises onChange when
// it changes; its thumb follows the value along the foreground widget. A slider is dragged on its
// collider or its thumb's (the drags their UIEventListeners get); with no layout, a drag moves the
// value by the distance dragged across the foreground's width.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    // Unity gives an instantiated copy its own lists; the copy must not share the original's.
    internal override Component CloneFor(GameObject owner)
    {
        UIProgressBar c = (UIProgressBar)base.CloneFor(owner);
        c.onChange = new List<EventDelegate>(onChange);
        return c;
    }

    public static UIProgressBar current;

    public UIWidget foregroundWidget;
    public Transform thumb;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField]
    private float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v)
            {
                return;
            }
            mValue = v;
            // The thumb sits where the fill ends, across the foreground's width from its left edge.
            if (thumb != null && foregroundWidget != null)
            {
                thumb.position = foregroundWidget.transform.TransformPoint((v - 0.5f) * foregroundWidget.width, 0f, 0f);
            }
            UIProgressBar previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }
}

public class UISlider : UIProgressBar
{
    // NGUI's OnStart: the slider's own object and a thumb with a collider listen for drags.
    private void Start()
    {
        UIEventListener.Get(gameObject).onDrag += OnDragged;
        if (thumb != null && thumb.GetComponent<Collider>() != null)
        {
            UIEventListener.Get(thumb.gameObject).onDrag += OnDragged;
        }
    }

    private void OnDragged(GameObject go, Vector2 delta)
    {
        if (foregroundWidget != null && foregroundWidget.width > 0)
        {
            value += delta.x / foregroundWidget.width;
        }
    }
}

public class UIScrollBar : UIProgressBar
{
    [SerializeField]
    private float mSize = 1f;

    public float barSize
    {
        get { return mSize; }
        set { mSize = Mathf.Clamp01(value); }
    }
}
