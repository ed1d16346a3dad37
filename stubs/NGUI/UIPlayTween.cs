// Stand-in for NGUI's UIPlayTween: plays the tweens of a tween group on its target (activating the
// target first if asked) and raises onFinished once all of them have finished.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
    // Unity gives an instantiated copy its own lists; the copy must not share the original's.
    internal override Component CloneFor(GameObject owner)
    {
        UIPlayTween c = (UIPlayTween)base.CloneFor(owner);
        c.onFinished = new List<EventDelegate>(onFinished);
        c.mWaiting = new List<UITweener>();
        return c;
    }

    public static UIPlayTween current;

    public GameObject tweenTarget;
    public int tweenGroup;
    public Trigger trigger = Trigger.OnClick;
    public Direction playDirection = Direction.Forward;
    public bool resetOnPlay;
    public bool includeChildren;
    public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
    public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private List<UITweener> mWaiting = new List<UITweener>();
    private bool mForward;

    /// <summary>
    /// Only the OnClick trigger is handled here. NGUI's UIPlayTween also plays on hover, press and
    /// activation, as its trigger says.
    /// </summary>
    private void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick)
        {
            Play(true);
        }
    }

    public void Play(bool forward)
    {
        GameObject go = tweenTarget != null ? tweenTarget : gameObject;
        if (!go.activeInHierarchy)
        {
            if (ifDisabledOnPlay != EnableCondition.EnableThenPlay)
            {
                return;
            }
            NGUITools.SetActive(go, true);
        }
        mForward = playDirection == Direction.Reverse ? !forward : forward;
        UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();
        mWaiting.Clear();
        foreach (UITweener tw in tweens)
        {
            if (tw.tweenGroup != tweenGroup)
            {
                continue;
            }
            bool dir = mForward;
            if (playDirection == Direction.Toggle)
            {
                dir = tw.direction != Direction.Forward;
            }
            if (resetOnPlay)
            {
                tw.Play(dir);
                tw.ResetToBeginning();
            }
            tw.Play(dir);
            mWaiting.Add(tw);
            EventDelegate.Add(tw.onFinished, OnFinished, true);
        }
        if (mWaiting.Count == 0)
        {
            Finish(go);
        }
    }

    // NGUI's name: each tween's onFinished calls it, and so may a SendMessage("OnFinished").
    private void OnFinished()
    {
        if (mWaiting.Remove(UITweener.current) && mWaiting.Count == 0)
        {
            Finish(tweenTarget != null ? tweenTarget : gameObject);
        }
    }

    private void Finish(GameObject go)
    {
        if ((disableWhenFinished == DisableCondition.DisableAfterForward && mForward) || (disableWhenFinished == DisableCondition.DisableAfterReverse && !mForward))
        {
            NGUITools.SetActive(go, false);
        }
        UIPlayTween previous = current;
        current = this;
        EventDelegate.Execute(onFinished);
        current = previous;
    }
}
