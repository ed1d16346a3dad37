using OBDATEC;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The town's main menu as the HUD's menu button opens it (UIMgrMainUI from the CommonUI pool):
    /// its main page's top info (option and close buttons: BtnOption, BtnClose) and page buttons
    /// (BtnEquip, BtnPlayerInfo, BtnSkill, BtnItem, BtnCommunity, BtnKakin, BtnAwake).
    /// </summary>
    internal class TownMainPage
    {
        public readonly UIMgrMainUI Manager;
        public readonly UIObjMainPageButtons Buttons;
        public readonly UIObjMainPageTopInfo TopInfo;

        public TownMainPage()
        {
            TownSession.Tap(UIRootUISkillController.Instance.ActionUI.transform.Find("BtnMainUI"));
            FrameLoop.RunFrames(30);
            Manager = UIMgrMainUI.Instance;
            Buttons = Manager.GetComponentInChildren<UIObjMainPageButtons>();
            TopInfo = Buttons.ObjMainPageTopInfo;
        }

        /// <summary>Taps the main page's button of that name.</summary>
        public void Press(string button)
        {
            TownSession.Press(Buttons, button);
        }

        /// <summary>
        /// Taps the open main page's community button, there the class tab (the community menu's
        /// class page, on its first group, InitMenu), then on the class page the button at that
        /// path, if given: the top right's "ClassTopRight/Buttons/ClassList", ".../ClassRank" or
        /// ".../ClassManage", or the RP medal's "RPMedal/BtnWeek" (RewardThisWeek). Returns the
        /// class page's group manager.
        /// </summary>
        public static UIGroupManager OpenClassPage(string button = null)
        {
            Transform menu = UIMgrMainUI.Instance.transform;
            TownSession.Press(menu, "MainPage/Buttons/BtnCommunity");
            FrameLoop.RunFrames(15);
            TownSession.Press(menu, "CommunityButtons/Class");
            FrameLoop.RunFrames(15);
            Transform classPage = menu.Find("CommunityButtons/Menu/Class");
            if (button != null)
            {
                TownSession.Press(classPage, button);
                FrameLoop.RunFrames(15);
            }
            return classPage.GetComponent<UIGroupManager>();
        }

        /// <summary>
        /// The town's NPC of that name (GameScenes.StoreNpcID, SmithNpcID, NPC_50000001, NPC_Mission): the main player
        /// walks up to it, and its interaction sensor, which the player's body is in, offers the
        /// HUD's interact button to the NPC's toggle: the button's collider comes on (within a few
        /// seconds), so a tap reaches it.
        /// </summary>
        public static MenuToggle WalkToNpc(string npcID)
        {
            MenuToggle npc = GameObject.Find(npcID).GetComponentInChildren<MenuToggle>();
            MainPlayerInfoComponent.Current.transform.position = npc.transform.position + Vector3.back;
            Collider button = UIRootUISkillController.Instance.ActionUI.transform.Find("BtnInteractive").GetComponent<Collider>();
            Xunit.Assert.True(FrameLoop.RunUntil(() => button.enabled, 150), "BtnInteractive is not offered");
            return npc;
        }

        public bool Shows(UIObject page)
        {
            return page.gameObject.activeSelf;
        }
    }
}
