// The places of the town scene 40000007 as its scene file would hold them: the NPC layout
// (NPCDeploy) with the store NPC and the smith NPC, each a model named by its model ID (as
// MainPlayerAutoMove finds an NPC) holding the NPC's MenuToggle and head bar, the gate to the quest map (a
// CityTeleportPoint named "CT" + the map, as the auto-move finds a map's gate, on its trigger), and in the HUD the
// GM button with its command window and the debug command window's controller (F12).
// The town has no map settings file and the NPC tables hold no positions: the positions are chosen
// here, each NPC out of the others' interaction range (3) and of the player's start (the origin);
// the work NPC (GamePrefabs.AddTaskNpc) stands at (6, 0, -4), the mission NPC at (-6, 0, -4).
using OBDATEC;
using UnityEngine;
using Zenlebex.Framework;

namespace Player
{
    public static partial class GameScenes
    {
        public const string StoreNpcID = "50000001";
        public const string SmithNpcID = "50000002";
        public const string QuestGate = "CT40000101";

        private static void BuildTownPlaces(GameObject uiRoot)
        {
            NPCDeploy deploy = Root("NPCDeploy").AddComponent<NPCDeploy>();
            deploy.NPCs.Add(new NPCDeploy.NPC { ID = StoreNpcID, Position = new Vector3(6f, 0f, 4f), Rotation = new Vector3(0f, 240f, 0f) });
            deploy.NPCs.Add(new NPCDeploy.NPC { ID = SmithNpcID, Position = new Vector3(-6f, 0f, 4f), Rotation = new Vector3(0f, 120f, 0f) });

            // The store NPC opens its store (the store table's 70000011) with the store screen.
            MenuToggle store = Npc(deploy.NPCs[0], "StoreSmall", MenuToggle.UIType.StoreUI);
            store.TagValue.Add("70000011");
            store.PrefabName.Add(GamePrefabs.Store);

            // The smith NPC's task menu offers one option: the smith's menu, opened with "Open".
            // Its tags follow the menu's default tags (button, NPC type, NPC picture) for the
            // Reforge NPC type.
            MenuToggle smith = Npc(deploy.NPCs[1], "Reforge", MenuToggle.UIType.AllTaskMenu);
            smith.NPCTextureID = "NPCT99994";
            smith.TagValue.AddRange(new[] { "BU99994", "50099994", "NPCT99994" });
            smith.ButtonLocalizes.Add("50099994");
            smith.PrefabName.Add("SmithMenu");
            smith.MessageName.Add("Open");

            GameObject gate = Root(QuestGate);
            gate.transform.position = new Vector3(0f, 0f, -10f);
            gate.AddComponent<CapsuleCollider>().isTrigger = true;
            gate.AddComponent<CityTeleportPoint>().NextID = int.Parse(BattleMap);

            // The GM button (shown to a GM only) toggles its window, which makes a button a command set.
            GmCMDWindowController window = Child(uiRoot, "GmCMDWindow").AddComponent<GmCMDWindowController>();
            window.Grid = window.gameObject.AddComponent<UIGrid>();
            window.Btn = GamePrefabs.Button(window.gameObject, "CmdButton").gameObject;
            GmCMDWindowBtnController set = window.Btn.AddComponent<GmCMDWindowBtnController>();
            set.NameLabel = window.Btn.AddComponent<UILabel>();
            window.Btn.GetComponent<UIButton>().onClick.Add(new EventDelegate(set, "OnBtnClick"));
            window.Btn.SetActive(false);
            window.gameObject.SetActive(false);
            GameObject gmButton = Child(uiRoot, "GmCMDBtn");
            gmButton.AddComponent<BoxCollider>();
            GmCMDBtnController gm = gmButton.AddComponent<GmCMDBtnController>();
            gm.CMDWindowController = window;
            gmButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(gm, "OnBtnClick"));

            Child(uiRoot, "DebugCMDWindowController").AddComponent<DebugCMDWindowController>().CMDWindowPrefab =
                Resources.Load<GameObject>("ResourcesAB/CommonUI/DebugCMDWindow");
        }

        /// <summary>
        /// An NPC where the layout puts it (GamePrefabs.BusinessNpc).
        /// </summary>
        private static MenuToggle Npc(NPCDeploy.NPC place, string menuName, MenuToggle.UIType type)
        {
            GameObject npc = Root(place.ID);
            npc.transform.position = place.Position;
            npc.transform.eulerAngles = place.Rotation;
            return GamePrefabs.BusinessNpc(npc, menuName, type);
        }

        /// <summary>
        /// The head bar each town NPC's prefab brings up once the scene is in: the HUD's name bar
        /// (UITargetPlayerBar) owned by the NPC's toggle, which it takes for an NPC (the menu's
        /// name and icon; its detector is the NPC's interaction sensor) and keeps under the
        /// toggle's name for the interact and mission marks.
        /// </summary>
        private static void NpcBars()
        {
            foreach (MenuToggle npc in Object.FindObjectsOfType<MenuToggle>())
            {
                UITargetPlayerBar bar = Object.Instantiate(Resources.Load<GameObject>(GamePrefabs.PlayerTargetHPBar)).GetComponent<UITargetPlayerBar>();
                bar.SetOwner(npc.transform, null);
                bar.TurnOn(npc.transform.parent.GetComponentInChildren<Renderer>());
            }
        }
    }
}
