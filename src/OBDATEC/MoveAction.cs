/*
 * Tweens an actor's local position to a DramaManager pivot over MoveDuration and finishes when the
 * tween ends. Skip jumps straight to the stored destination. Finishing destroys the TweenPosition
 * component, so each move starts with a fresh tween.
 */
using System;
using UnityEngine;

namespace OBDATEC
{
    public class MoveAction : BaseDramaAction
    {
        private Vector3 _destination;

        public MoveAction(BaseDramaActor actor) : base(actor)
        {
        }

        public override void Play(string[] actionParams)
        {
            var pivot = int.Parse(actionParams[0]);
            Vector3 destination = DramaManager.Instance.Pivots[pivot].localPosition;

            BaseDramaActor mSelf = _actor;

            TweenPosition tweenPosition = null;
            tweenPosition = mSelf.GetComponent<TweenPosition>();
            tweenPosition = tweenPosition == null ? mSelf.gameObject.AddComponent<TweenPosition>() : tweenPosition;

            tweenPosition.duration = DramaManager.Instance.MoveDuration;
            // Starting from the current position lets consecutive moves continue from wherever the
            // actor stands.
            tweenPosition.from = mSelf.transform.localPosition;
            tweenPosition.to = destination;

            tweenPosition.onFinished.Clear();
            tweenPosition.onFinished.Add(new EventDelegate(OnActionFinished));

            tweenPosition.PlayForward();

            // Stored for Skip, and it holds the target of the most recent Play.
            _destination = destination;
        }

        public override void Skip()
        {
            _actor.gameObject.transform.localPosition = _destination;
            base.Skip();
        }

        protected override void OnActionFinished()
        {
            TweenPosition tween = _actor.GetComponent<TweenPosition>();
            if(tween != null)
            {
                // Removing the tween immediately means a skipped move's tween cannot later
                // overwrite the snapped position.
                UnityEngine.Object.DestroyImmediate(tween);
            }
            base.OnActionFinished();
        }
    }
}
