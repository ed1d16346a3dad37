using OBDATEC;
using UnityEngine;
using Zenlebex.WB;

namespace Game.Tests
{
    /// <summary>
    /// The town's main menu as a player reaches it: the HUD's menu button opens UIMgrMainUI on its
    /// main page.
    /// </summary>
    internal static class MainMenu
    {
        public static UIMgrMainUI Open()
        {
            UIRootUISkillController.Instance.ActionUI.transform.Find("BtnMainUI").SendMessage("OnClick");
            FrameLoop.RunFrames(30);
            return UIMgrMainUI.Instance;
        }

        /// <summary>
        /// The main page's status button (PlayerInfoPage: the skill page's tab bar and the status
        /// panel); the tabs lead to the skill-info, slot and exmemory groups.
        /// </summary>
        public static UIObjSkillPageButtons OpenStatusPage()
        {
            Open().GetComponentInChildren<UIObjMainPageButtons>().OnPlayerInfoPressed();
            FrameLoop.RunFrames(30);
            return UIMgrMainUI.Instance.GetComponentInChildren<UIObjSkillPageButtons>();
        }
    }
}
