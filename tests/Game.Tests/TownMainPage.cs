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
        /// A store NPC as the town holds it, where the main player stands: its toggle opens the
        /// store page with the store it names; its interaction sensor, told (as the engine tells
        /// it) that the player's sensor is there, offers the HUD's interact button to the toggle.
        /// </summary>
        public static MenuToggle StoreNpc(int storeID)
        {
            MenuToggle npc = new GameObject("NPC_50000001").AddComponent<MenuToggle>();
            npc.transform.position = MainPlayerInfoComponent.Current.transform.position;
            npc.MenuName = "StoreSmall";
            npc.Type = MenuToggle.UIType.StoreUI;
            npc.PrefabName.Add(Player.GamePrefabs.Store);
            npc.TagValue.Add(storeID.ToString());
            GameObject sensor = new GameObject("Interactive");
            sensor.transform.SetParent(npc.transform, false);
            sensor.AddComponent<SphereCollider>().isTrigger = true;
            sensor.AddComponent<UIInterActiveOrderController>().NPCMenuToggle = npc;
            FrameLoop.RunFrames(2);
            Collider player = MainPlayerInfoComponent.Current.GetComponent<Collider>() ?? MainPlayerInfoComponent.Current.gameObject.AddComponent<CapsuleCollider>();
            sensor.SendMessage("OnTriggerStay", player);
            return npc;
        }

        public bool Shows(UIObject page)
        {
            return page.gameObject.activeSelf;
        }
    }
}
