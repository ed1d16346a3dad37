// Stand-in for NGUI's UIToggle: a checkbox/radio state that raises onChange when its value changes;
// toggles sharing a group number switch each other off.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
    // Unity gives an instantiated copy its own lists; the copy must not share the original's.
    internal override Component CloneFor(GameObject owner)
    {
        UIToggle c = (UIToggle)base.CloneFor(owner);
        c.onChange = new List<EventDelegate>(onChange);
        return c;
    }

    public static UIToggle current;
    private static readonly List<UIToggle> list = new List<UIToggle>();

    public int group;
    public bool startsActive;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private bool mIsActive;
    private bool mStarted;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted)
            {
                startsActive = value;
            }
            else
            {
                Set(value, true);
            }
        }
    }

    // The toggle of the group that is on, if any.
    public static UIToggle GetActiveToggle(int group)
    {
        foreach (UIToggle toggle in list)
        {
            if (toggle.group == group && toggle.value)
            {
                return toggle;
            }
        }
        return null;
    }

    private void OnEnable()
    {
        list.Add(this);
    }

    private void OnDisable()
    {
        list.Remove(this);
    }

    private void Start()
    {
        if (!mStarted)
        {
            mStarted = true;
            Set(startsActive, false);
        }
    }

    private void OnClick()
    {
        if (enabled && (optionCanBeNone || group == 0 || !value))
        {
            value = !value;
        }
    }

    private void Set(bool state, bool notify)
    {
        if (mIsActive == state)
        {
            return;
        }
        if (state && group != 0)
        {
            foreach (UIToggle other in list.ToArray())
            {
                if (other != this && other.group == group && other.mIsActive)
                {
                    other.Set(false, true);
                }
            }
        }
        mIsActive = state;
        if (notify)
        {
            UIToggle previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }
}
