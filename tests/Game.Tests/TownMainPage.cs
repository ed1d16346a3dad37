using OBDATEC;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The town's main menu as the HUD's menu button opens it (UIMgrMainUI from the CommonUI pool):
    /// its main page's top info (option button) and page buttons.
    /// </summary>
    internal class TownMainPage
    {
        public readonly UIMgrMainUI Manager;
        public readonly UIObjMainPageButtons Buttons;
        public readonly UIObjMainPageTopInfo TopInfo;

        public TownMainPage()
        {
            UIRootUISkillController.Instance.ActionUI.transform.Find("BtnMainUI").SendMessage("OnClick");
            FrameLoop.RunFrames(30);
            Manager = UIMgrMainUI.Instance;
            Buttons = Manager.GetComponentInChildren<UIObjMainPageButtons>();
            TopInfo = Buttons.ObjMainPageTopInfo;
        }

        /// <summary>
        /// The town's NPC of that name (GameScenes.StoreNpcID, SmithNpcID, NPC_50000001, NPC_Mission): the main player
        /// walks up to it, and its interaction sensor, told (as the engine tells it) that the
        /// player's sensor is there, offers the HUD's interact button to the NPC's toggle.
        /// </summary>
        public static MenuToggle WalkToNpc(string npcID)
        {
            MenuToggle npc = GameObject.Find(npcID).GetComponent<MenuToggle>();
            MainPlayerInfoComponent.Current.transform.position = npc.transform.position + Vector3.back;
            FrameLoop.RunFrames(2);
            Collider player = MainPlayerInfoComponent.Current.GetComponent<Collider>() ?? MainPlayerInfoComponent.Current.gameObject.AddComponent<CapsuleCollider>();
            npc.GetComponentInChildren<UIInterActiveOrderController>().SendMessage("OnTriggerStay", player);
            return npc;
        }

        public bool Shows(UIObject page)
        {
            return page.gameObject.activeSelf;
        }
    }
}
