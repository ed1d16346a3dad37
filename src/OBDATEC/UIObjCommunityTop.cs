/*
 * Top bar of the community screen: it sets the localized title on turn-on, and its close button
 * shuts the community menu and the screen.
 */
namespace OBDATEC
{
    using UnityEngine;

    public class UIObjCommunityTop : UIObject
    {
        public UILabel CommunityTitle;

        public void OnClosePressed()
        {
            CommunityMenu.Instance.Close();
            Manager.Close();
        }

        protected override void OnTurnOn()
        {
            if (CommunityTitle != null)
                CommunityTitle.text = Localization.Get("221");
        }

        protected override void OnTurnOff()
        {
        }
    }
}
