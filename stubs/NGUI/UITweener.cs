// Stand-in for NGUI's UITweener and its kinds (TweenAlpha, TweenPosition, TweenScale, TweenColor,
// TweenRotation) and the AnimationOrTween enums: a tween advances in Update from the frame time, samples
// its value between from and to, and raises onFinished in the frame it ends.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
    public enum Trigger
    {
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
    }

    public enum Direction
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }

    public enum EnableCondition
    {
        DoNothing = 0,
        EnableThenPlay,
        IgnoreDisabledState,
    }

    public enum DisableCondition
    {
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }
}

public abstract class UITweener : MonoBehaviour
{
    // Unity gives an instantiated copy its own lists; the copy must not share the original's.
    internal override Component CloneFor(GameObject owner)
    {
        UITweener c = (UITweener)base.CloneFor(owner);
        c.onFinished = new List<EventDelegate>(onFinished);
        return c;
    }

    /// <summary>
    /// Lacks NGUI's BounceIn and BounceOut methods.
    /// </summary>
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
    }

    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public int tweenGroup;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float mFactor;
    private float mSign = 1f;
    private bool mStarted;
    private float mDelayLeft;

    public float tweenFactor
    {
        get { return mFactor; }
        set { mFactor = Mathf.Clamp01(value); }
    }

    public AnimationOrTween.Direction direction
    {
        get { return mSign < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; }
    }

    /// <summary>
    /// Empty here. NGUI's Start runs the first update at once, so the tween shows its first sample
    /// on the frame it starts.
    /// </summary>
    protected virtual void Start() { }

    protected virtual void Update()
    {
        if (!enabled)
        {
            return;
        }
        float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= delta;
            if (mDelayLeft > 0f)
            {
                return;
            }
            delta = -mDelayLeft;
        }
        mFactor += (duration > 0f ? delta / duration : 1f) * mSign;
        if (style == Style.Loop)
        {
            if (mFactor > 1f)
            {
                mFactor -= (float)Math.Floor(mFactor);
            }
            else if (mFactor < 0f)
            {
                mFactor += 1f - (float)Math.Floor(mFactor + 1f);
            }
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 2f - mFactor;
                mSign = -mSign;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mSign = -mSign;
            }
            mFactor = Mathf.Clamp01(mFactor);
        }
        if (style == Style.Once && ((mSign > 0f && mFactor >= 1f) || (mSign < 0f && mFactor <= 0f)))
        {
            float end = mSign > 0f ? 1f : 0f;
            mFactor = end;
            Sample(end, true);
            // OnUpdate may start the next leg (ResetToBeginning); then the tween goes on.
            if (mFactor == end)
            {
                enabled = false;
                UITweener previous = current;
                current = this;
                EventDelegate.Execute(onFinished);
                current = previous;
            }
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    public void Sample(float factor, bool isFinished)
    {
        float f = Mathf.Clamp01(factor);
        if (method == Method.EaseIn)
        {
            f = 1f - (float)Math.Sin(0.5 * Math.PI * (1f - f));
        }
        else if (method == Method.EaseOut)
        {
            f = (float)Math.Sin(0.5 * Math.PI * f);
        }
        else if (method == Method.EaseInOut)
        {
            f = f - (float)(Math.Sin(2.0 * Math.PI * f) / (2.0 * Math.PI));
        }
        // No animation curve is applied here. NGUI's Sample passes the eased factor through the
        // tween's animationCurve before OnUpdate.
        OnUpdate(f, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void Play(bool forward)
    {
        mSign = forward ? 1f : -1f;
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mSign < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    public void AddOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Add(onFinished, del);
    }

    public void AddOnFinished(EventDelegate del)
    {
        EventDelegate.Add(onFinished, del);
    }

    public void RemoveOnFinished(EventDelegate del)
    {
        onFinished.Remove(del);
    }

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        comp.mStarted = false;
        comp.mFactor = 0f;
        comp.mSign = 1f;
        comp.duration = duration;
        comp.style = Style.Once;
        comp.enabled = true;
        return comp;
    }

    // A zero-length tween jumps to its end at once.
    protected void FinishIfInstant()
    {
        if (duration <= 0f)
        {
            Sample(1f, true);
            enabled = false;
        }
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value
    {
        get
        {
            UIRect rect = GetComponent<UIRect>();
            return rect != null ? rect.alpha : 1f;
        }
        set
        {
            UIRect rect = GetComponent<UIRect>();
            if (rect != null)
            {
                rect.alpha = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from + (to - from) * factor;
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        comp.FinishIfInstant();
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value
    {
        // This is always the local position here. NGUI's TweenPosition tweens the world position
        // instead when its worldSpace is set.
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    public Color value
    {
        // Only a UIWidget's colour is read and set here, giving white and doing nothing when there
        // is none. NGUI's TweenColor also drives a light, a sprite renderer or a renderer's
        // material.
        get
        {
            UIWidget widget = GetComponent<UIWidget>();
            return widget != null ? widget.color : Color.white;
        }
        set
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.color = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = new Color(from.r + (to.r - from.r) * factor, from.g + (to.g - from.g) * factor, from.b + (to.b - from.b) * factor, from.a + (to.a - from.a) * factor);
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Quaternion value
    {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Quaternion.Euler(from * (1f - factor) + to * factor);
    }
}
