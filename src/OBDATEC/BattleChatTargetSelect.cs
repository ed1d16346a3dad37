/*
 * Acts as one button per chat target: a click hands it to BattleChatList.SelectChatTarget, which
 * copies its label and saves TargetChannel. At Start, the button matching the saved channel (3
 * when missing) selects itself.
 */
using UnityEngine;

using OBDATEC.Protocol.EntityBase;

namespace OBDATEC
{
    public class BattleChatTargetSelect : MonoBehaviour
    {
        [SerializeField]
        private UILabel _currentButtonLabel;
        [SerializeField]
        private ChatChannel _targetChannel;

        public void OnClickChatTarget()
        {
            BattleChatList.Instance.SelectChatTarget(this);
        }

        void Start()
        {
            if (PlayerPrefs.GetInt(ChatUtility.SelectChannel, 3) == (int)_targetChannel)
            {
                OnClickChatTarget();
            }
            // A saved 2 is rewritten to 3 after the match check, so buttons whose Start runs later
            // compare against 3.
            if (PlayerPrefs.GetInt(ChatUtility.SelectChannel, 3) == 2)
            {
                PlayerPrefs.SetInt(ChatUtility.SelectChannel, 3);
            }
        }

        public UILabel LabelInfo
        {
            get { return _currentButtonLabel; }
        }

        public ChatChannel TargetChannel
        {
            get { return _targetChannel; }
        }
    }
}
