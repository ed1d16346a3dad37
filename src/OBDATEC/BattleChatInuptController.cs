/*
 * Shows and hides the normal chat input box and, stacked on it, the whisper-target input, each by
 * playing a PlayTweenController forward or back. _isNormalInputOn gates the whisper box: the
 * whisper helpers do nothing while the normal box is closed. While the box is closed,
 * ChangeWhisperState only records the flag, and TurnOnNormalInput applies it later. The instance
 * registers itself in Awake, and BattleChatList drives it through TurnNormalInput and
 * ChangeWhisperState.
 */
using UnityEngine;

namespace OBDATEC
{
    public class BattleChatInuptController : MonoBehaviour
    {
        private static BattleChatInuptController _instance;
        public static BattleChatInuptController Instance
        {
            get { return _instance; }
        }

        [SerializeField]
        private PlayTweenController _normalInputTweener;
        [SerializeField]
        private PlayTweenController _whisperInputTweener;
        [SerializeField]
        private bool _isWhisperInputOn;
        [SerializeField]
        private bool _isNormalInputOn = true;

        public void TurnNormalInput()
        {
            if (!_isNormalInputOn)
            {
                TurnOnNormalInput();
            }
            else
            {
                TurnOffNormalInput();
            }
        }

        public void ChangeWhisperState(bool isWhisper)
        {
            _isWhisperInputOn = isWhisper;
            if (_isWhisperInputOn)
            {
                TurnOnWhisperInput();
            }
            else
            {
                TurnOffWhisperInput();
            }
        }

        void Awake()
        {
            _instance = this;
        }

        void Start()
        {
            // A saved SelectChannel of 0 turns whisper input on, the same value OnClickSendMessage
            // treats as whisper; a missing key reads as 3 and means normal chat.
            _isWhisperInputOn = (PlayerPrefs.GetInt(ChatUtility.SelectChannel, 3) == 0);
            if (_isWhisperInputOn)
            {
                TurnOnWhisperInput();
            }
            else
            {
                TurnOffWhisperInput();
            }
        }

        #region Private Method

        private void TurnOnNormalInput()
        {
            // The flag is set before the whisper step because the whisper helpers only act while
            // it is true.
            _isNormalInputOn = true;
            _normalInputTweener.SetOnFinishedEvent(() => {});
            _normalInputTweener.PlayTweeners(true);
            
            if (_isWhisperInputOn)
            {
                TurnOnWhisperInput();
            }
            else
            {
                TurnOffWhisperInput();
            }
            ChatUtility.TurnWidgets(_normalInputTweener.gameObject, true);
        }

        private void TurnOffNormalInput()
        {
            _normalInputTweener.SetOnFinishedEvent(() => {});
            _normalInputTweener.PlayTweeners(false);
            
            // The whisper box is closed while _isNormalInputOn is still true; clearing the flag
            // first would make TurnOffWhisperInput skip it and leave the box showing.
            // _isWhisperInputOn stays set, so reopening the normal box restores the whisper box.
            if (_isWhisperInputOn)
            {
                TurnOffWhisperInput();
            }
            _isNormalInputOn = false;
            ChatUtility.TurnWidgets(_normalInputTweener.gameObject, false);
        }

        private void TurnOnWhisperInput()
        {
            if (_isNormalInputOn)
            {
                _whisperInputTweener.SetOnFinishedEvent(() => {});
                _whisperInputTweener.PlayTweeners(true);
                ChatUtility.TurnWidgets(_whisperInputTweener.gameObject, true);
            }
        }

        private void TurnOffWhisperInput()
        {
            if (_isNormalInputOn)
            {
                _whisperInputTweener.SetOnFinishedEvent(() => { });
                _whisperInputTweener.PlayTweeners(false);
                ChatUtility.TurnWidgets(_whisperInputTweener.gameObject, false);
            }
        }

        #endregion
    }
}
