/*
 * Sets a label's text and can play a one-shot tween on it, tracking whether a play is still
 * running. While one runs, further calls only change the text. When the play finishes, the label
 * is shown or hidden according to labelEndState and the flag is cleared.
 */
using UnityEngine;

namespace OBDATEC
{
    public class TweenLabelController : MonoBehaviour
    {
        #region Field

        [SerializeField]
        private UILabel _tweenLabel = null;
        [SerializeField]
        private PlayTweenController _tweenController = null;

        private bool _isPlayingTween = false;

        #endregion

        #region Property

        public bool IsPlayingTween
        {
            get { return _isPlayingTween; }
        }

        #endregion

        #region Public method

        public void SetLableAndPlay(string text, bool playTween, bool labelEndState = true)
        {
            UIUtility.SetLabelText(_tweenLabel, text);
            // A request made while a tween is running does not restart it; its labelEndState is
            // ignored and the one captured by the running play applies.
            if (playTween && !_isPlayingTween)
            {
                if (_tweenController != null)
                {
                    // The label is activated before playing so the tween is visible even if an
                    // earlier labelEndState of false left it hidden.
                    UIUtility.ObjectSetActive(_tweenLabel.gameObject, true);
                    _isPlayingTween = true;
                    _tweenController.SetOnFinishedEvent(() =>
                    {
                        UIUtility.ObjectSetActive(_tweenLabel.gameObject, labelEndState);
                        _isPlayingTween = false;
                    });
                    _tweenController.PlayTweeners(true);
                }
                else
                {
                    Debug.LogError("[" + gameObject.name + ".TweenLabelController.SetLableAndPlay] _tweenController is null");
                }
            }
        }
        
        public void Play(bool playTween, bool labelEndState = true)
        {
            SetLableAndPlay(_tweenLabel.text, playTween, labelEndState);
        }

        public void SetLabelActive(bool isActive)
        {
            UIUtility.ObjectSetActive(_tweenLabel, isActive);
        }

        #endregion
    }
}
