/*
 * Message bar on the main screen. It opens the options menu or the mail page, and on turn-on it
 * shows a badge with the combined personal and account mail count.
 */
using OBDATEC.Common;
using OBDATEC.ClientPlugin;
using UnityEngine;

namespace OBDATEC
{
    public class UIObjMainMessages : UIObject
    {
        public GameObject MailCountObject;
        public UILabel MailCountLabel;

        public void OnClickOptionBtn()
        {
            // The options menu runs on a new, separate GameObject. The current page changes to the
            // empty group, and ReturnGroup is set to the start group, where leaving the menu is
            // meant to go.
            var option = new GameObject();
            var uiController = option.AddComponent<MenuPage>();
            Manager.ReturnGroup = Manager.StartGroup;
            Manager.Change(Manager.EmptyGroup);
            uiController.StateController = new UIStateController(BillboardEntryPoint.UIGroupManager, null, Manager, null, null);
            uiController.ChangeTo("OptionMainMenu", "OptionMainMenu", null);
        }

        public void OnClickMailPage()
        {
            Manager.Change("MailPage");
        }

        protected override void OnTurnOn()
        {
            // Adds both mail counts. The badge is hidden when the total is 0 and shown otherwise;
            // for example, 2 personal plus 1 account shows "3".
            int mailCount = CurrentPlayer.MailPersonalCount + CurrentPlayer.MailAccountCount;

            MailCountLabel.text = mailCount.ToString();
            MailCountObject.SetActive(mailCount > 0 ? true : false);

            base.OnTurnOn();
        }

        protected override void OnTurnOff()
        {
            base.OnTurnOff();
        }


    }
}
