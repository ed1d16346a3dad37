/*
 * Base for the drama actors (background, character, dialogue), which share fade-in and fade-out
 * handling through NGUI tweens. A spawner calls SetComponent to wire up the tween arrays, Init to
 * set depth, then Appear or Disappear. Both start PlayTweener, which plays the first UIPlayTween
 * and, when it finishes, runs OnFadeInFinished or OnFadeOutFinished. Those drain the queued
 * callbacks. Disappear queues Release ahead of the caller's callback, so cleanup runs first.
 * Subclasses override SetDepth and may use GetDramaActorDepth to place their widgets in a fixed
 * layer order.
 */
using UnityEngine;
using System;

namespace OBDATEC
{
    public abstract class BaseDramaActor : MonoBehaviour
    {
        public DramaActorType ActorType;
        public UIPlayTween[] TweenControllers;
        public TweenAlpha[] AlphaTweeners;

        /// <summary>
        /// Callbacks queued by Appear; they are emptied when the fade-in ends, so later fades start
        /// with an empty list.
        /// </summary>
        Action _fadeInFinishedCallback;
        Action _fadeOutFinishedCallback;

        #region Life cycle methods

        /// <summary>
        /// Invoke when instantiate actor object
        /// </summary>
        public virtual void SetComponent() { }

        /// <summary>
        /// Invoke when actor disappear (not fade mode)
        /// </summary>
        public virtual void Clear() { }

        #endregion

        #region Control methods

        /// <summary>
        /// Invoke when spawned
        /// </summary>
        public virtual void Init(string textureName = "")
        {
            SetDepth();
        }

        /// <summary>
        /// Invoke when appear
        /// </summary>
        public virtual void Appear(bool useFade, Action callback)
        {
            // Uses += so several callers waiting on the same fade-in all get called when it ends.
            _fadeInFinishedCallback += callback;
            // The object is activated before the tween plays so that the tween can run on it.
            this.gameObject.SetActive(true);
            PlayTweener(true, useFade, OnFadeInFinished);
        }

        /// <summary>
        /// Invoke when disappear
        /// </summary>
        public virtual void Disappear(bool useFade, Action callback)
        {
            // Release is added before the caller's callback, so the actor has released its
            // resources by the time the caller is told the fade-out is done.
            _fadeOutFinishedCallback += Release;
            _fadeOutFinishedCallback += callback;
            PlayTweener(false, useFade, OnFadeOutFinished);
        }

        /// <summary>
        /// Invoke when release
        /// </summary>
        public virtual void Release() { }

        #endregion

        #region Tween method
         

        protected virtual void OnFadeInFinished()
        {
            if (_fadeInFinishedCallback != null)
            {
                Action callbacks = _fadeInFinishedCallback;
                // The list is cleared before it runs, so each fade fires its callbacks only once.
                _fadeInFinishedCallback = null;
                callbacks();
            }
        }

        protected virtual void OnFadeOutFinished()
        {
            if (_fadeOutFinishedCallback != null)
            {
                // Runs the queued delegates in the order they were added (Release first), then
                // clears the list so the next Disappear starts fresh.
                _fadeOutFinishedCallback();
                _fadeOutFinishedCallback = null;
            }
        }
 

        #endregion

        #region Utility methods

        /// <summary>
        /// Set UIWidget depth.
        /// </summary>
        protected virtual void SetDepth() { }


        /// <summary>
        /// Maps a layer to an NGUI widget depth; higher values draw on top. For example, Talker
        /// gives 20, so a speaking character sits above others at 10 or 15 but below the dialogue
        /// box at 50. Any value not listed falls through to -10.
        /// </summary>
        protected int GetDramaActorDepth(ActorDepthType depthType)
        {
            switch (depthType)
            {
                case ActorDepthType.Background: return 0;
                case ActorDepthType.Character: return 10;
                case ActorDepthType.SencedActor: return 15;
                case ActorDepthType.Talker: return 20;
                case ActorDepthType.Dialogue: return 50;
                case ActorDepthType.Foreground: return 100;
            }

            return -10;
        }


        /// <summary>
        /// Play fade in or fade out animation
        /// </summary>
        void PlayTweener(bool value, bool isUseFade, Action callback)
        {
            // Wraps the callback so it runs at most once; after the first call it is replaced by
            // an empty delegate, even if onFinished fires again.
            EventDelegate.Callback finishedCallback = new EventDelegate.Callback(() =>
            {
                if (callback != null)
                {
                    callback();
                    callback = () => { };
                }
            });

            int index = 0;
            TweenAlpha alphaTweener = null;
            // Only slot 0 of AlphaTweeners and TweenControllers is used here, so subclasses must
            // put their own main tweener there.
            alphaTweener = this.AlphaTweeners[index];
            // A zero duration makes the tween finish at once, giving an instant show or hide when
            // no fade is wanted.
            alphaTweener.duration = isUseFade ? DramaManager.Instance.FadeDuration : 0;

            UIPlayTween tween = null;
            tween = this.TweenControllers[index];
            // Clears earlier finish handlers so a previous fade's callback cannot fire when this
            // tween ends.
            tween.onFinished.Clear();
            tween.onFinished.Add(new EventDelegate(finishedCallback));
            // true plays forward (fade in), false plays in reverse (fade out).
            tween.Play(value);
        }

        #endregion
    }
}
