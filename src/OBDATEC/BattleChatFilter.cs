/*
 * Lets one toggle show or hide a chat channel in the battle chat log. Start hooks the toggle's
 * change event to OnClickFilter and sets the highlight from the PlayerPrefs key named after
 * Channel, where a missing key counts as 1 (shown). Each click hands this filter to
 * BattleChatList, which flips the channel in its accepted set and saves the preference, and then
 * the highlight is flipped.
 */
using UnityEngine;

using OBDATEC.Protocol.EntityBase;

namespace OBDATEC
{
    public class BattleChatFilter : MonoBehaviour
    {
        public ChatChannel Channel;
        private UIToggle _toggle;
        
        [SerializeField]
        private GameObject _highLightObject;
        
        public void OnClickFilter()
        {
            BattleChatList.Instance.OnClickFilter(this);
            if (_highLightObject != null)
            {
                // Both calls use the negated pre-click activeSelf, so TurnWidgets must run before
                // SetActive; in the other order it would read the already flipped state and get
                // the opposite value.
                ChatUtility.TurnWidgets(_highLightObject, !_highLightObject.activeSelf);
                _highLightObject.SetActive(!_highLightObject.activeSelf);
            }
            else
            {
                Debug.Log("[" + this + ".Start] _highLightObject is null");
            }
        }

        void Start()
        {
            _toggle = GetComponent<UIToggle>();
            // Clearing first leaves exactly one OnClickFilter handler, so a single change is not
            // forwarded twice.
            _toggle.onChange.Clear();
            _toggle.onChange.Add(new EventDelegate(new EventDelegate.Callback(OnClickFilter)));

            if (PlayerPrefs.GetInt(Channel.ToString(),1) == 0)
            {
                if (_highLightObject != null)
                {
                    ChatUtility.TurnWidgets(_highLightObject, false);
                    _highLightObject.SetActive(false);
                }
                else
                {
                    Debug.Log("[" + this + ".Start] _highLightObject is null");
                }
            }
            else
            {
                if (_highLightObject != null)
                {
                    ChatUtility.TurnWidgets(_highLightObject, true);
                    _highLightObject.SetActive(true);
                }
                else
                {
                    Debug.Log("[" + this + ".Start] _highLightObject is null");
                }
            }
        }
    }
}
