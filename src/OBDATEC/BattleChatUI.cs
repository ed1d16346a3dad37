/*
 * Drives the in-battle chat overlay: a chat panel and a top bar that tween in opposite directions,
 * an emotion panel, and a short stack of pop-up message labels. PopUpSetNewText pushes a line and
 * shows the stack. While the stack is shown, Update counts seconds; once _popUpTextMaxLastTime
 * passes, it plays the top log tween and hides the stack when that tween finishes. Visibility
 * comes from UIVisiableType events raised through UserInputManager, and turning Effect visibility
 * off hides this whole object, as CommunityPageController does while it is open. Instance is set
 * in Awake, so it is null before then.
 */
using UnityEngine;
using Zenlebex.Framework;
namespace OBDATEC
{
    public class BattleChatUI : MonoBehaviour
    {
        private static BattleChatUI _instance;
        /// <summary>
        /// Seconds a pop-up stack stays up with no new line before the closing tween runs; each new
        /// line restarts the count.
        /// </summary>
        [SerializeField]
        private float _popUpTextMaxLastTime = 60f;
        [SerializeField]
        private UIPlayTween _topTweenPlayer;
        private bool _isChatMainOpen = false;
        [SerializeField]
        private UIPlayTween _chatMainTweenPlayer;
        [SerializeField]
        private PlayTweenController _emotionTweenPlayer;
        private bool _isEmotionOpen = false;
        [SerializeField]
        private GameObject _popUptextRoot;
        [SerializeField]
        private UILabel[] _popUpText;
        private float _popUpTextLastTime = 0f;
        [SerializeField]
        private UIPlayTween _topLogPlayTween;
        private bool _isPopUpTextShow = false;
        /// <summary>
        /// Holds the latest flag from a visibility event of any type and is false until the first
        /// event, so lines pushed before then keep their root hidden.
        /// </summary>
        private bool _isVisible;
        public static BattleChatUI Instance
        {
            get
            {
                return _instance;
            }
        }
        public void OnClickChannelButton()
        {
            // Taps made while more than one finger is down are ignored.
            if (Input.touchCount > 1)
            {
                return;
            }
            _isChatMainOpen = !_isChatMainOpen;
            // Passing the negated state makes the two tweens run opposite ways: opening plays the
            // top bar tween with false and the chat panel tween with true.
            PlayTweens(!_isChatMainOpen);
            EmotionTween(false);
        }
        /// <summary>
        /// Sets the state directly instead of toggling it, so callers can force the panel open or
        /// closed.
        /// </summary>
        public void OnOpenChannelButton(bool open)
        {
            PlayTweens(!open);
            _isChatMainOpen = open;
            EmotionTween(false);
        }
        public void OnClickEmotionButton()
        {
            if (Input.touchCount > 1)
            {
                return;
            }
            _emotionTweenPlayer.PlayTweeners(!_isEmotionOpen);
            EmotionTween(!_isEmotionOpen);
        }
        public void EmotionTween(bool isOpen)
        {
            _emotionTweenPlayer.PlayTweeners(isOpen);
            _isEmotionOpen = isOpen;
            _emotionTweenPlayer.SetOnFinishedEvent(delegate()
            {
                _emotionTweenPlayer.gameObject.SetActive(true);
            });
            _emotionTweenPlayer.gameObject.SetActive(true);
        }
        public void PopUpSetNewText(string newText)
        {
            // Shifts every label down one slot and drops the oldest: with a, b, c shown, pushing d
            // leaves d, a, b. At least one label is needed.
            for (int i = _popUpText.Length - 1; i > 0; i--)
            {
                _popUpText[i].text = _popUpText[i - 1].text;
            }
            _popUpText[0].text = newText;
            _isPopUpTextShow = true;
            UIUtility.TurnAll(_popUptextRoot, 1 == 1 && _isVisible, null);
            _topLogPlayTween.Play(true);
            // Resetting the timer gives each new line the full display time.
            _popUpTextLastTime = 0f;
        }
        public void PlayTweens(bool isPlay)
        {
            _topTweenPlayer.Play(isPlay);
            _chatMainTweenPlayer.Play(!isPlay);
        }
        [ContextMenu("ClearDisplay")]
        public void ClearDisplay()
        {
            // Closing goes through the toggle, so it runs only when the panel is open, and only on
            // the battle map.
            if (_isChatMainOpen && Singleton<SceneManager>.Instance.IsBattleMap())
            {
                OnClickChannelButton();
            }
        }
        private void Awake()
        {
            _instance = this;
            UserInputManager.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);
            UserInputManager.Instance.UIEvent.AddChatEvent(ChatEvent);
        }
        private void Start()
        {
            PopUpTextInit();
        }
        private void Update()
        {
            if (_isPopUpTextShow)
            {
                if (_popUpTextLastTime >= _popUpTextMaxLastTime)
                {
                    // The root is re-enabled so the closing tween is seen. Its finished handler
                    // hides the root and clears itself, so it fires once per timeout.
                    UIUtility.TurnAll(_popUptextRoot, true, null);
                    _topLogPlayTween.onFinished.Add(new EventDelegate(() =>
                    {
                        UIUtility.TurnAll(_popUptextRoot, false, null);
                        _isPopUpTextShow = false;
                        _topLogPlayTween.onFinished.Clear();
                    }));
                    _topLogPlayTween.Play(true);
                    _popUpTextLastTime = 0f;
                }
                else
                {
                    _popUpTextLastTime += Time.deltaTime;
                }
            }
        }
        void OnDestroy()
        {
            UserInputManager.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
            UserInputManager.Instance.UIEvent.RemoveChatEvent(ChatEvent);
        }
        private void OnUIVisiable(int type, bool isVisible, string callerName)
        {
            _isVisible = isVisible;
            // Unity's overloaded equality reports a destroyed component as null, so an event
            // arriving after destruction stops here.
            if (this == null)
            {
                return;
            }
            if (type == (int)UIVisiableType.Effect)
            {
                UIUtility.TurnAll(this.gameObject, isVisible, null);
                UIUtility.TurnAll(_popUptextRoot, (isVisible && _isPopUpTextShow), null);
            }
        }
        private void ChatEvent(string tarName)
        {
            if (this != null)
            {
                // A stored chat size of 0 is raised to 1 whenever a chat event arrives; 6 is the
                // value read when the key is absent.
                if (PlayerPrefs.GetInt(ChatUtility.ChatSize, 6) == 0)
                {
                    PlayerPrefs.SetInt(ChatUtility.ChatSize, 1);
                }
            }
        }
        private void PopUpTextInit()
        {
            // Each start begins with an empty, hidden stack.
            _isPopUpTextShow = false;
            UIUtility.TurnAll(_popUptextRoot, _isPopUpTextShow, null);
            for (int i = 0; i < _popUpText.Length; i++)
            {
                _popUpText[i].text = string.Empty;
            }
        }
    }
}
