/*
 * Returns to the ClassMain group when the close button is pressed on one of three sub-pages
 * (MessageBoard, RewardThisWeek, RPIntro); on any other group the click does nothing. The group is
 * read on turn-on, so it is the group that was active when the button appeared.
 */
using System.Collections.Generic;

namespace OBDATEC
{
    /// <summary>
    /// This class is attach to UI All X Button
    /// </summary>
    public class UICloseButton : UIObject
    {
        private string nowGruop;
        private static Dictionary<string, int> wd;

        public void OnCloseButtonClicked()
        {
            switch (nowGruop)
            {
                case "MessageBoard":
                case "RewardThisWeek":
                case "RPIntro":
                    Manager.Change("ClassMain");
                    break;

                default:
                    break;
            }
        }

        protected override void OnTurnOn()
        {
            Init();
        }

        protected override void OnTurnOff()
        {
        }

        private void Init()
        {
            nowGruop = Manager.NowGroup;
        }
    }
}
