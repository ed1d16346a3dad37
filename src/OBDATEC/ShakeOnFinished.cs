/*
 * Shakes an object with an iTween position punch along the vertical or horizontal vector from
 * DramaManager, then calls the finished action once. The call comes right after the punch is
 * started, and also when the target is null.
 */
using UnityEngine;
using System;

namespace OBDATEC
{
    public class ShakeOnFinished : MonoBehaviour
    {
        enum Direction
        {
            Vertical,
            Horizontal
        }

        public void Shake(GameObject shakeActor, Action onFinishedEvent, int direction)
        {
            // The wrapper makes sure the event runs at most once, then drops it.
            Action finishedCallback = new Action(() =>
            {
                if (onFinishedEvent != null)
                {
                    onFinishedEvent.Invoke();
                    onFinishedEvent = null;
                }
            });

            if (shakeActor == null)
            {
                Debug.LogError("[ShakeOnFinished.Shake] ShakeActor is null");
                finishedCallback();
                finishedCallback = null;
                return;
            }

            StartShake(shakeActor, direction, finishedCallback);
            finishedCallback();
            finishedCallback = null;
        }

        void StartShake(GameObject actor, int direction, Action callback)
        {
            float punchRatio = DramaManager.Instance.ShakeRange;
            float duration = DramaManager.Instance.ShakeDuration;
            // Direction 0 gives the vertical vector, and any other number gives the horizontal
            // one.
            Vector3 actionDirection = direction == (int)Direction.Vertical ? 
                DramaManager.Instance.ShakeDirectionVertical : DramaManager.Instance.ShakeDirectionHorizontal;

            // The vector is divided by ShakeRange; for example, a vector (0,10,0) with a range of
            // 2 gives a punch of (0,5,0) over ShakeDuration seconds.
            iTween.PunchPosition(actor, iTween.Hash("amount", actionDirection / punchRatio, "time", duration));
        }
    }
}
