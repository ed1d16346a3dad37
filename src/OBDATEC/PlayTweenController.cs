/*
 * Plays a group of UIPlayTween components at the same time and runs a finished callback once all
 * of them report completion. PlayTweeners resets the counter and hooks OnTweenerFinished into each
 * tween. The last completion clears those hooks and fires the callback.
 */
using UnityEngine;
using System;

namespace OBDATEC
{
    public class PlayTweenController : MonoBehaviour
    {
        public UIPlayTween[] TweenGroup;
        private int _onFinishedIndex;
        private Action _onTweenFinishedCallback;
        private Action _onReleaseCallback;

        public void SetOnFinishedEvent(Action callback)
        {
            _onTweenFinishedCallback = callback;
        }

        public void SetOnReleasedEvent(Action callback)
        {
            _onReleaseCallback = callback;
        }

        public void Release()
        {
            if (_onReleaseCallback == null)
            {
                return;
            }
            _onReleaseCallback();
        }

        public void PlayTweeners(bool value)
        {
            _onFinishedIndex = 0;
            for (int i = 0; i < TweenGroup.Length; i++)
            {
                // A handler is added unless one is already present. The handlers are cleared only
                // once all tweens have finished.
                EventDelegate.Add(TweenGroup[i].onFinished, OnTweenerFinished);
                TweenGroup[i].Play(value);
            }
        }

        public void OnTweenerFinished()
        {
            _onFinishedIndex++;
            // Acts only when the count reaches the group size, e.g. three tweens need three
            // finishes; Clear also drops any other handlers on those lists.
            if (_onFinishedIndex == TweenGroup.Length)
            {
                for (int i = 0; i < TweenGroup.Length; i++)
                {
                    TweenGroup[i].onFinished.Clear();
                }
                if (_onTweenFinishedCallback == null)
                {
                    return;
                }
                _onTweenFinishedCallback();
                // Replaced with an empty action so the callback runs once per registration.
                _onTweenFinishedCallback = () => { };
            }
        }
    }
}
