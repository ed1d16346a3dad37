/*
 * Shows a short-lived broadcast message. Show plays the tween in reverse to hide the current text.
 * When that finishes, the label gets the formatted message and the tween plays forward. When the
 * forward play finishes, Update starts a timer and hides the message again after about three
 * seconds. Calling Show again at any point resets the timer and starts the sequence over.
 */
using UnityEngine;

namespace OBDATEC
{
    public class MessageBroadcast : MonoBehaviour
    {
        public UIPlayTween PlayTween;
        public UILabel TextLabel;

        private string _cacheMessage;
        private object[] _cacheMessageParams;
        private bool _isTimerOpen;
        private float _timeCount;

        public void Show(string message, params object[] messageParams)
        {
            _timeCount = 0f;
            _cacheMessage = message;
            _cacheMessageParams = messageParams;
            // onFinished is cleared before each new handler is added, so only the handler for the
            // current step runs.
            PlayTween.onFinished.Clear();
            PlayTween.onFinished.Add(new EventDelegate(OnTweenerReverseFinished));
            PlayTween.Play(false);
        }

        private void OnTweenerReverseFinished()
        {
            TextLabel.text = string.Format(_cacheMessage, _cacheMessageParams);
            PlayTween.onFinished.Clear();
            PlayTween.onFinished.Add(new EventDelegate(OnTweenerForwardFinished));
            PlayTween.Play(true);
        }

        private void OnTweenerForwardFinished()
        {
            _isTimerOpen = true;
        }

        private void Update()
        {
            if (!_isTimerOpen)
            {
                return;
            }

            _timeCount += Time.deltaTime;
            // Time is summed from frame deltas; at 60 fps each frame adds about 0.0167, so the
            // hide starts on the first frame where the total passes 3.
            if (_timeCount > 3f)
            {
                _isTimerOpen = false;
                _timeCount = 0f;
                // No finish handler is attached for this final hide, so it ends the sequence
                // instead of showing the text again.
                PlayTween.onFinished.Clear();
                PlayTween.Play(false);
            }
        }
    }
}
