// Stand-in for NGUI's UIButton: a button that raises its onClick list when it receives OnClick while
// enabled, and tints its target widget when it is disabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIWidgetContainer
{
    // Unity gives an instantiated copy its own lists; the copy must not share the original's.
    internal override Component CloneFor(GameObject owner)
    {
        UIButton c = (UIButton)base.CloneFor(owner);
        c.onClick = new List<EventDelegate>(onClick);
        return c;
    }

    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public GameObject tweenTarget;
    public Color disabledColor = Color.grey;

    [SerializeField]
    private bool mIsEnabled = true;
    private bool mColorKept;
    private Color mDefaultColor;

    public bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set
        {
            if (mIsEnabled != value)
            {
                mIsEnabled = value;
                UpdateColor(value, false);
            }
        }
    }

    public void UpdateColor(bool shouldBeEnabled, bool immediate)
    {
        GameObject target = tweenTarget != null ? tweenTarget : gameObject;
        UIWidget widget = target.GetComponent<UIWidget>();
        if (widget == null)
        {
            return;
        }
        if (!mColorKept)
        {
            mDefaultColor = widget.color;
            mColorKept = true;
        }
        widget.color = shouldBeEnabled ? mDefaultColor : disabledColor;
    }

    protected virtual void OnEnable() { }

    protected virtual void OnHover(bool isOver) { }

    protected virtual void OnPress(bool isPressed) { }

    protected virtual void OnDragOver() { }

    protected virtual void OnDragOut() { }

    protected virtual void OnSelect(bool isSelected) { }

    protected virtual void OnClick()
    {
        if (isEnabled)
        {
            UIButton previous = current;
            current = this;
            EventDelegate.Execute(onClick);
            current = previous;
        }
    }
}
