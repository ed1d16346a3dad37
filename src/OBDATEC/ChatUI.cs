/*
 * Animates the chat panel open and closed and keeps it in step with ChatList. OnClickChat flips
 * _isTalking and plays the button, banner and main tweeners forward to open or backward to close.
 * The finish callbacks on Btn2 and Btn3 hide those buttons, and restore Btn1, only after a closing
 * animation ends. ChatEvent from UserInputManager opens a whisper to a given name, and
 * OnUIVisiable shows or hides all child widgets together with the ChatList.
 */
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using Zenlebex.Framework;
using P31RestKit;

namespace OBDATEC
{
    public class ChatUI : MonoBehaviour
    {
        private UIWidget[] _widgets;
        private bool _isVisible = true;
        private const string _chatSize = "ChatSize";


        public ChatList ChatlistScript;
        public GameObject ChatTop;


        public GameObject Btn0Tweener;
        public UITweener Btn1Tweener;
        public UITweener Btn2Tweener;
        public UITweener Btn3Tweener;
        public UITweener Btn4Tweener;
        public UITweener SideBannerTweener;
        public UITweener ChatMainTweener;

        public GameObject FilterObj;
        public UITweener EmoActAA;
        public UITweener[] Filter;


        bool _isTalking = false;


        public void OnClickChat()
        {
            _isTalking = !_isTalking;
            if (_isTalking)
            {
                // Btn2 and Btn3 are activated before playing, so their opening animation is
                // visible. Btn1 is switched off right after its forward play starts.
                Btn2Tweener.gameObject.SetActive(true);
                Btn3Tweener.gameObject.SetActive(true);
                Btn0Tweener.SetActive(true);
                Btn1Tweener.PlayForward();
                Btn2Tweener.PlayForward();
                Btn3Tweener.PlayForward();
                Btn4Tweener.PlayForward();
                SideBannerTweener.PlayForward();
                ChatMainTweener.PlayForward();
                Btn1Tweener.gameObject.SetActive(false);
            }
            else
            {
                Btn0Tweener.SetActive(false);
                Btn1Tweener.PlayReverse();
                Btn2Tweener.PlayReverse();
                Btn3Tweener.PlayReverse();
                Btn4Tweener.PlayReverse();
                SideBannerTweener.PlayReverse();
                ChatMainTweener.PlayReverse();

                // Filter tweeners are only reversed here; opening does not play them forward.
                for (int i = 0; i < Filter.Length; i++)
                {
                    Filter[i].PlayReverse();
                }
            }
        }

        void Awake()
        {
            Singleton<UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);
            Singleton<UserInputManager>.Instance.UIEvent.AddChatEvent(ChatEvent);
            // A stored size of 0 is replaced by 1, a size that ChatList's layout code handles.
            if (PlayerPrefs.GetInt(_chatSize, 6) == 0)
            {
                PlayerPrefs.SetInt(_chatSize, 1);
            }
            // These callbacks fire after forward plays too; their _isTalking checks make them act
            // only on closing.
            Btn2Tweener.AddOnFinished(Btn2Finished);
            Btn3Tweener.AddOnFinished(Btn3Finished);

            // Reversing everything at startup leaves the panel in its closed state.
            Btn0Tweener.SetActive(false);
            Btn1Tweener.PlayReverse();
            Btn2Tweener.PlayReverse();
            Btn3Tweener.PlayReverse();
            Btn4Tweener.PlayReverse();
            SideBannerTweener.PlayReverse();
            ChatMainTweener.PlayReverse();
            // Filter is replaced by every UITweener on FilterObj, which discards any array
            // assigned in the scene.
            Filter = FilterObj.GetComponents<UITweener>();
        }

        private void Btn2Finished()
        {
            if (_isTalking == false)
            {
                Btn2Tweener.gameObject.SetActive(false);
                Btn1Tweener.gameObject.SetActive(true);
            }
        }

        private void Btn3Finished()
        {
            if (_isTalking == false)
            {
                Btn3Tweener.gameObject.SetActive(false);
            }
        }

        void OnDestroy()
        {
            Singleton<UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
            Singleton<UserInputManager>.Instance.UIEvent.RemoveChatEvent(ChatEvent);
        }

        private void ChatEvent(string tarName)
        {
            // Unity's overloaded null test is false once this component is destroyed, so events
            // arriving after that are skipped.
            if(this != null)
            {
                if (PlayerPrefs.GetInt(_chatSize, 6) == 0)
                {
                    PlayerPrefs.SetInt(_chatSize, 1);
                }
                // Shows the list and top bar, then prefills the name for a private message and
                // focuses the input.
                ChatlistScript.SetVisible(true);
                ChatTop.SetActive(true);
                ChatlistScript.TalkTo(tarName);
                ChatlistScript.InputText.gameObject.SetActive(true);
                ChatlistScript.InputText.isSelected = true;
            }
        }

        private void OnUIVisiable(int type, bool isVisible, string callerName)
        {
            if (this == null)
            {
                return;
            }
            if (type == (int)EModeButton.Chat)
            {
                _isVisible = isVisible;
                if (ChatlistScript)
                {
                    ChatlistScript.SetVisible(isVisible);
                }
                ChatTop.SetActive(isVisible);
                // Collected on each call with inactive children included, so widgets under hidden
                // objects are switched too.
                _widgets = GetComponentsInChildren<UIWidget>( true );
                for (int i = 0; i < _widgets.Length; i++)
                {
                    _widgets[i].enabled = _isVisible;
                }
            }
        }
        
    }

}
