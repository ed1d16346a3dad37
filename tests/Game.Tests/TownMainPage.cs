using OBDATEC;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The town's main page as the main UI holds it: a group manager under UI Root whose start group
    /// "MainPage" shows the top info (option button) and the page buttons, an empty group the pages
    /// switch to while they are open, and the player-info group. Open shows the start group.
    /// </summary>
    internal class TownMainPage
    {
        public readonly UIGroupManager Manager;
        public readonly UIObjMainPageButtons Buttons;
        public readonly UIObjMainPageTopInfo TopInfo;
        public readonly UIObject PlayerInfoPage;

        public TownMainPage()
        {
            GameObject root = new GameObject("mainUI");
            root.transform.SetParent(GameObject.Find("UI Root").transform, false);
            Manager = root.AddComponent<UIGroupManager>();
            Manager.StartGroup = "MainPage";
            Manager.EmptyGroup = "Empty";
            TopInfo = Page<UIObjMainPageTopInfo>(root, "TopInfo");
            TopInfo.NameLabel = new GameObject("Name").AddComponent<UILabel>();
            TopInfo.NameLabel.transform.SetParent(TopInfo.transform, false);
            Buttons = Page<UIObjMainPageButtons>(root, "Buttons");
            Buttons.ObjMainPageTopInfo = TopInfo;
            PlayerInfoPage = Page<UIObject>(root, "PlayerInfo");
            Group(root, "MainPage", TopInfo, Buttons);
            Group(root, "Empty");
            Group(root, "PlayerInfoPage", PlayerInfoPage);
        }

        /// <summary>
        /// A store NPC as the town holds it: its toggle opens the store page with the store it
        /// names (the interact button's tap calls its OnInterActiveBtn).
        /// </summary>
        public static MenuToggle StoreNpc(int storeID)
        {
            MenuToggle npc = new GameObject("NPC_50000001").AddComponent<MenuToggle>();
            npc.MenuName = "StoreSmall";
            npc.Type = MenuToggle.UIType.StoreUI;
            npc.PrefabName.Add(Player.GamePrefabs.Store);
            npc.TagValue.Add(storeID.ToString());
            return npc;
        }

        public bool Shows(UIObject page)
        {
            return page.gameObject.activeSelf;
        }

        private static T Page<T>(GameObject root, string name) where T : UIObject
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(root.transform, false);
            go.AddComponent<TweenAlpha>().duration = 0.1f;
            return go.AddComponent<T>();
        }

        private static void Group(GameObject root, string name, params UIObject[] objects)
        {
            UIGroup group = root.AddComponent<UIGroup>();
            group.GroupName = name;
            group.UIObjects = objects;
            group.NeedTweenerForwardCallbackObjects = new UIObject[0];
            group.NeedTweenerReverseCallbackObjects = new UIObject[0];
        }
    }
}
