/*
 * Fades its object's alpha with a TweenAlpha, fetching or adding one on every call. A value of 1
 * fades in over 0.1 s and 0 fades out over 0.5 s. Any other value holds alpha at 0 and keeps
 * whatever duration the tween had. Each call blocks all input until _onFinished runs.
 */
using UnityEngine;

using Zenlebex.Framework;

namespace OBDATEC
{
    public class FadeForPage : MonoBehaviour 
    {
        /// <summary>
        /// Overwritten on each OnFade, so any inspector value is replaced; CheckPage reads it after
        /// calling OnFade.
        /// </summary>
        public TweenAlpha TweenAlpha;
        
        private enum FadeBehavior
        {
            TurnOff = 0,
            TurnOn = 1,
        }

        
        public void OnFade(int behavior)
        {

            TweenAlpha = gameObject.GetComponent<TweenAlpha>();
            
            if (TweenAlpha == null)
            {
                TweenAlpha = gameObject.AddComponent<TweenAlpha>();
            }
            
            if (behavior == (int)FadeBehavior.TurnOn)
            {
                TweenAlpha.from = 0f;
                TweenAlpha.to = 1f;
                TweenAlpha.duration = 0.1f;
            }
            else if (behavior == (int)FadeBehavior.TurnOff)
            {
                TweenAlpha.from = 1f;
                TweenAlpha.to = 0f;
                TweenAlpha.duration = 0.5f;
            }
            else
            {
                TweenAlpha.from = 0f;
                TweenAlpha.to = 0f;
            }
            TweenAlpha.AddOnFinished(new EventDelegate(this,"_onFinished"));
            Singleton<BlockingPanel>.Instance.TurnOn (BlockingPanel.BlockingType.ALLType, 50);
            TweenAlpha.ResetToBeginning();
            TweenAlpha.PlayForward();
        }
        
        void _onFinished()
        {
            // Removed here because OnFade registers it again on every call.
            TweenAlpha.RemoveOnFinished (new EventDelegate(this,"_onFinished"));
            Singleton<BlockingPanel>.Instance.TurnOff (BlockingPanel.BlockingType.ALLType);
        }
    }
}
