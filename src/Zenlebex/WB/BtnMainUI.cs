/*
 * Main UI button that shows or hides itself when the input manager's UI-visibility event names its
 * UIType. It registers in Awake and unregisters in OnDestroy.
 */
using UnityEngine;
using Zenlebex.Framework;
using OBDATEC;

namespace Zenlebex.WB
{
    public class BtnMainUI : MonoBehaviour
    {
        public UIType Type;
        public UIButton Button;
        public UISprite ForeGround;
        public UISprite BackGround;

        private void OnUIVisible(int type, bool isVisible, string callerName)
        {
            // The event passes the type as an int, so it is compared against this button's enum
            // value.
            if (type == (int)Type)
            {
                gameObject.SetActive(isVisible);
            }
        }

        void Awake()
        {
            Singleton<UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisible);
        }

        void OnDestroy()
        {
            // Unregistering is skipped when the manager instance evaluates false.
            if (Singleton<UserInputManager>.Instance)
            {
                Singleton<UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisible);
            }
        }
    }
}
