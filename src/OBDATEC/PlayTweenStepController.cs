/*
 * Plays a list of UIPlayTween steps one after another in either direction, each starting when the
 * previous one finishes, then fires a finished callback once. In Script mode, Init builds one
 * UIPlayTween per Tweeners entry when PlayTweens is empty; in Inspector mode PlayTweens is used as
 * assigned.
 */
using Zenlebex.Framework.Logging;
using System;
using UnityEngine;

namespace OBDATEC
{
    public class PlayTweenStepController : MonoBehaviour
    {
        public enum InitType
        {
            Inspector,
            Script
        }

        public enum TweenAnimation
        {
            Forward,
            Reverse
        }

        public InitType CurrentInitType;
        public UITweener[] Tweeners;
        public UIPlayTween[] PlayTweens;

        private Action _onFinishedCallback;
        private TweenAnimation _animationType;

        private int _onFinishedIndex;
        private int _onAnimationIndex;

        public void SetOnFinishedCallback(Action callback)
        {
            _onFinishedCallback = callback;
        }

        /// <summary>
        /// PlayTweens must hold at least one entry once Init returns, since the first step is
        /// indexed directly; both counters restart so a replay begins at step zero.
        /// </summary>
        public void Play(bool value)
        {
            _onFinishedIndex = 0;
            _onAnimationIndex = 0;
            _animationType = value ? TweenAnimation.Forward : TweenAnimation.Reverse;
            Init();
            PlayTweener(_animationType, PlayTweens[_onAnimationIndex]);
        }

        private void Init()
        {
            if (CurrentInitType == InitType.Script)
            {
                if (Tweeners == null ||
                    Tweeners.Length == 0)
                { 
                    CommonLogger.Error("[PlayTweenStepController.Init] Tweeners is null");
                    return;
                }

                if (PlayTweens.Length == 0)
                {
                    // Each added UIPlayTween targets its own tweener's GameObject and enables it
                    // before playing, so disabled objects still animate.
                    PlayTweens = new UIPlayTween[Tweeners.Length];
                    for (int i = 0; i < Tweeners.Length; i++)
                    {
                        PlayTweens[i] = Tweeners[i].gameObject.AddComponent<UIPlayTween>();
                        PlayTweens[i].tweenTarget = Tweeners[i].gameObject;
                        PlayTweens[i].ifDisabledOnPlay = AnimationOrTween.EnableCondition.EnableThenPlay;
                    }
                }
            }
        }

        private void PlayTweener(TweenAnimation type, UIPlayTween tweener)
        {
            // Clearing first leaves exactly one finish handler on this step, so a reused step does
            // not advance the sequence twice.
            tweener.onFinished.Clear();
            tweener.onFinished.Add(new EventDelegate(OnTweenerFinished));
            switch (type)
            {
                case TweenAnimation.Forward:
                    tweener.Play(true);
                    break;
                case TweenAnimation.Reverse:
                    tweener.Play(false);
                    break;
            }
        }

        private void OnTweenerFinished()
        {
            _onAnimationIndex++;
            _onFinishedIndex++;

            // The number of steps is taken from PlayTweens, one entry per step.
            if (_onAnimationIndex < PlayTweens.Length)
            {
                // The next step plays in the same direction that Play chose.
                PlayTweener(_animationType, PlayTweens[_onAnimationIndex]);
            }
            else
            {
                // After the last step, every step's handlers are cleared and the callback runs
                // once, then is replaced by an empty action.
                for (int i = 0; i < PlayTweens.Length; i++)
                {
                    PlayTweens[i].onFinished.Clear();
                }
                if (_onFinishedCallback == null)
                {
                    return;
                }
                _onFinishedCallback();
                _onFinishedCallback = () => { };
            }
        }
    }
}
