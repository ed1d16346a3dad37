// The town's prefabs as their prefab files would hold them: the audio events, the intro camera,
// the main menu, and the name and HP bar over a player (PlayerInfoComponent spawns it from the
// CommonUI pool under the HUD) or a town NPC (its name, icon and marks).
using System.Linq;
using OBDATEC;
using UnityEngine;

namespace Player
{
    public static partial class GamePrefabs
    {
        public const string PlayerTargetHPBar = "ResourcesAB/CommonUI/UIPlayerTargetHPBar";
        public const string IntroCamera = "ResourcesAB/Camera/IntroCamera";
        public const string MainUI = "ResourcesAB/CommonUI/mainUI";

        /// <summary>
        /// The voices the characters' VoiceControllers ask for (AO_*, blank as the preview voices): the town NPC's greeting and
        /// goodbye, and each player voice's awakening and the options' voice test (Skill_0: the weapon kind, then 1-4).
        /// </summary>
        private static readonly string[] VoiceEvents = new[] { "AO_NPC_01_Greet_01", "AO_NPC_01_Bye_01" }.Concat(
            from voice in new[] { "Male_01", "Male_02", "Female_01", "Female_02" }
            from name in new[] { "Awake_01" }.Concat(from weapon in Enumerable.Range(0, 5) from n in Enumerable.Range(1, 4) select "Skill_0_" + weapon + n)
            select "AO_" + voice + "_" + name).ToArray();

        /// <summary>
        /// The audio events BGMScript plays: each map's music (its SceneElement BGM; before a map, named as the scene) and the
        /// login scene's logo voices and the role screen's login voices; the part-time job's and the quest reward's music and
        /// the UI sounds the screens play (S_UI_*); the voices (AO_*: the role screen's preview, the town NPC's and the quest mob's
        /// preloads, and VoiceEvents). AudioResourcePathList names their prefabs.
        /// </summary>
        public static readonly string[] AudioEvents = new[] { "40000000", "40000001", "BGM_Login", "BGM_Town", "BGM_Battle", "Moroha_LogoVoice", "Satsuki_LogoVoice", "Shizuno_LogoVoice",
            "Moroha_LoginVoice", "Satsuki_LoginVoice", "Shizuno_LoginVoice", "40000007", "Partime", "billing",
            "S_UI_Stamp", "S_UI_Billing", "S_UI_Countdown_30_Seconds", "S_UI_Countdown_10_Seconds", "S_UI_LVUP", "S_UI_Yes", "S_UI_Savior_1",
            "AO_Male_01_MissionStart_01", "AO_Male_02_MissionStart_01", "AO_Female_01_MissionStart_01", "AO_Female_02_MissionStart_01",
            "AO_NPC_01_Business_01", "AO_NPC_01_MissionStart_01",
            // The awakening's music (UIAwakeList).
            "S_Awaking" }.Concat(VoiceEvents).ToArray();

        /// <summary>
        /// The main menu's groups that hold no page yet (the bag pages load theirs by prefab).
        /// </summary>
        public static readonly string[] MainUIGroups = { "BagPage", "JewelryPage", "CommunityPage" };

        private static void RegisterTown()
        {
            // The camera the scene intros fly; it stands switched off until a path plays.
            Resources.AddPrefab(IntroCamera, root =>
            {
                root.AddComponent<Camera>();
                root.AddComponent<IntroCameraController>();
            });

            // An audio event's prefab: one Fabric audio component (silent here).
            foreach (string audio in AudioEvents)
            {
                Resources.AddPrefab("ResourcesAB/Audio/" + (audio.Contains("Voice") || audio.StartsWith("AO_") ? "Voice/" : audio.StartsWith("S_UI_") ? "Sound/" : "Music/") + audio, root => root.AddComponent<Fabric.AudioComponent>());
            }

            // The main menu the HUD's menu button opens (UIMgrMainUI, from the CommonUI pool): its
            // main page holds the top info (name, level, the option and close buttons) and the
            // buttons to the other pages; the status button's group holds the skill page's tab bar
            // (to the skill-info, slot and exmemory groups) and the status panel; the community group.
            Resources.AddPrefab(MainUI, root =>
            {
                root.layer = LayerMask.NameToLayer("UI");
                UIMgrMainUI menu = root.AddComponent<UIMgrMainUI>();
                menu.Name = "MainUI";
                menu.StartGroup = "MainPage";
                menu.EmptyGroup = "Empty";
                GameObject background = Child(root, "Background");
                background.AddComponent<UISprite>();
                menu.BackgroundTweener = background.AddComponent<TweenAlpha>();
                GameObject page = Child(root, "MainPage");
                UIObjMainPageTopInfo top = Piece<UIObjMainPageTopInfo>(page, "TopInfo");
                top.NameLabel = Child(top.gameObject, "Name").AddComponent<UILabel>();
                top.ClassLabel = Child(top.gameObject, "Class").AddComponent<UILabel>();
                top.LevelLabel = Child(top.gameObject, "Level").AddComponent<UILabel>();
                top.CareerSprite = Child(top.gameObject, "Career").AddComponent<UISprite>();
                Button(top.gameObject, "BtnOption", top, "OnClickOptionBtn");
                Button(top.gameObject, "BtnClose", top, "OnClosePressed");
                UIObjMainPageButtons buttons = Piece<UIObjMainPageButtons>(page, "Buttons");
                buttons.ObjMainPageTopInfo = top;
                // The lobby's button controller (MainUIButtonController), where the purchase
                // check finds the main page's buttons.
                Set(root.AddComponent<MainUIButtonController>(), "_mainPageButtons", buttons);
                string[] pageButtons = { "BtnEquip", "OnEquipPressed", "BtnPlayerInfo", "OnPlayerInfoPressed", "BtnSkill", "OnSkillPressed", "BtnItem", "OnItemInfoPressed",
                    "BtnCommunity", "OnCommunityInfoPressed", "BtnKakin", "OnKaKinInfoPressed", "BtnAwake", "OnAwakePagePressed" };
                for (int i = 0; i < pageButtons.Length; i += 2)
                {
                    Button(buttons.gameObject, pageButtons[i], buttons, pageButtons[i + 1]);
                }
                Group(root, "MainPage", top, buttons);
                Group(root, "PlayerInfoPage", StatusPanel(root));
                AddSkillInfoGroup(root);
                AddExmemoryGroup(root);
                AddSkillPageButtons(root);
                foreach (string name in MainUIGroups)
                {
                    Group(root, name);
                }
                // The empty group's page shows nothing; turned off, it lets the menu close from
                // there (as a page opened over the menu closes it).
                Group(root, "Empty", Piece<UIObject>(root, "EmptyPage"));
                AddSkillAndCostumePages(root);
                AddJewelryPages(root);
                AddCommunityGroup(root);
            });

            Resources.AddPrefab(PlayerTargetHPBar, root =>
            {
                root.AddComponent<UIPanel>();
                UITargetPlayerBar bar = root.AddComponent<UITargetPlayerBar>();
                bar.BloodScale = Vector3.one;
                bar.CurBloodBar = Child(root, "HPBar").AddComponent<UISlider>();
                bar.Slider = bar.CurBloodBar;
                bar.NearDeathEffectBar = Child(root, "NearDeathBar").AddComponent<UISlider>();
                bar.NearDeathObject = Child(root, "NearDeath");
                bar.NameGroup = Child(root, "NameGroup").transform;
                bar.PlayerName = Child(bar.NameGroup.gameObject, "PlayerName").AddComponent<UILabel>();
                bar.GuildName = Child(bar.NameGroup.gameObject, "GuildName").AddComponent<UILabel>();
                bar.NPCName = Child(bar.NameGroup.gameObject, "NPCName").AddComponent<UILabel>();
                // An NPC's parts: the menu's icon, the interact mark shown in its place within
                // reach, the mission mark, and the range its detector senses the player in.
                bar.NPCIconSprite = Child(bar.NameGroup.gameObject, "NPCIcon").AddComponent<UISprite>();
                bar.NPCIcon = bar.NPCIconSprite.gameObject;
                bar.InteractiveIcon = Child(root, "InteractiveIcon").AddComponent<UISprite>().gameObject;
                bar.ExclamationIcon = Child(root, "ExclamationIcon").AddComponent<UISprite>().gameObject;
                foreach (GameObject mark in new[] { bar.NPCIcon, bar.InteractiveIcon, bar.ExclamationIcon })
                {
                    mark.SetActive(false);
                }
                bar.BusinessIconSensorRange = 5f;
            });
        }

        /// <summary>
        /// The detector a head bar takes from its owner's prefab (UITargetBarController.Init sizes
        /// its sphere): a trigger, which the player's body enters.
        /// </summary>
        internal static void Detector(GameObject owner)
        {
            GameObject detector = Child(owner, "Detecter");
            detector.AddComponent<SphereCollider>().isTrigger = true;
            detector.AddComponent<UITargetBarController>();
        }

        /// <summary>A piece of a page: a UIObject that fades in and out.</summary>
        private static T Piece<T>(GameObject parent, string name) where T : UIObject
        {
            GameObject go = Child(parent, name);
            go.AddComponent<TweenAlpha>();
            return go.AddComponent<T>();
        }
    }
}
