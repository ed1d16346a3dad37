// The battle map scene 40000101 (the map of quest 40101001) as its scene file would hold it, and
// the boot scene's battle controller (BattleSceneController), which runs every quest map.
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using Zenlebex.Framework;
using Zenlebex.WB;

namespace Player
{
    public static partial class GameScenes
    {
        public const string BattleMap = "40000101";

        /// <summary>
        /// Adds a scene controller to the boot scene's GameSystem (its SceneControllers).
        /// </summary>
        private static void AddSceneController(GameSystem gameSystem, BaseSceneController controller)
        {
            List<BaseSceneController> controllers = new List<BaseSceneController>(gameSystem.SceneControllers);
            controllers.Add(controller);
            gameSystem.SceneControllers = controllers.ToArray();
        }

        /// <summary>
        /// The battle map: the UI root with its camera and the battle HUD (UIRootUISkillController),
        /// whose action UI (UISkills) holds the town's buttons but the main menu's (attack, interact, hide,
        /// savior), the savior button's gauge (SaviorButtonController: the button's sprite, its fill,
        /// the full and click effects) and the nine skill-slot buttons (BtnSkillSlot1..9, each
        /// calling ClickSkillSlotN when pressed) with the state bars and buttons beside them
        /// (GamePrefabs.AddStateParts), the death menu and the quest panel. The mission
        /// panel (MissionInformation), the result screen and the mobs' HP bars load into the UI
        /// root; the item bar (ItemUI) and the keyboard controller (its bracket keys use the item
        /// buttons).
        /// </summary>
        private static void BuildBattleMap()
        {
            GameObject uiRoot = UIRootWithCamera();
            UISkills skills = SkillBar(uiRoot, "ActionUI");
            GameObject actionUI = skills.gameObject;
            // No main menu off the town (there UIMgrMainUI is an empty stand-in without pages).
            actionUI.transform.Find("BtnMainUI").gameObject.SetActive(false);
            GameObject savior = actionUI.transform.Find("BtnSaviorOn").gameObject;
            GameObject saviorSprite = Child(savior, "Button");
            GameObject clickEffect = Child(savior, "ClickEffect");
            clickEffect.SetActive(false);
            Script(savior, "SaviorButtonController", "saviorButton", saviorSprite, "_saviorSprite", saviorSprite.AddComponent<UISprite>(),
                "saviorClickEffect", clickEffect, "saviorOnEffect", Child(savior, "OnEffect"));
            for (int slot = 1; slot <= 9; slot++)
            {
                GameObject button = Child(actionUI, "BtnSkillSlot" + slot);
                button.AddComponent<BoxCollider>();
                button.AddComponent<UISprite>();
                Child(button, "CDMask").AddComponent<UISprite>();
                Child(button, "Label").AddComponent<UILabel>();
                GeneralSkillButton skillButton = button.AddComponent<GeneralSkillButton>();
                skillButton.onClick.Add(new EventDelegate(skills, "ClickSkillSlot" + slot));
            }
            GamePrefabs.AddStateParts(actionUI, skills);
            Script(uiRoot, "OBDATEC.UIRootUISkillController", "_actionUI", skills, "_itemUI", ItemBar(uiRoot));
            uiRoot.AddComponent<KeybroadController>();
            BuildDeadMenu(uiRoot);
            BuildQuestRoot(uiRoot);
        }

        /// <summary>
        /// The HUD's item bar (ItemUI, a UISkills): the item buttons BtnItem0..2 (UseItemButton:
        /// its icon, cool-down mask and count; a tap, or the bracket keys for the first two, uses
        /// the item its slot holds) and the potion arrows BtnPotionPrev/Next, which UISkills finds
        /// by name.
        /// </summary>
        private static UISkills ItemBar(GameObject uiRoot)
        {
            GameObject bar = Child(uiRoot, "ItemUI");
            bar.AddComponent<UIWidget>();
            UISkills items = bar.AddComponent<UISkills>();
            for (int slot = 0; slot < 3; slot++)
            {
                GameObject button = Child(bar, "BtnItem" + slot);
                button.AddComponent<BoxCollider>();
                button.AddComponent<UISprite>();
                Child(button, "CDMask").AddComponent<UISprite>();
                Child(button, "Count").AddComponent<UILabel>();
                UseItemButton use = button.AddComponent<UseItemButton>();
                use.onClick.Add(new EventDelegate(use, "ClickAction"));
            }
            Child(bar, "BtnPotionPrev");
            Child(bar, "BtnPotionNext");
            return items;
        }

        /// <summary>
        /// The quest's side panel (UIMissionPartyRootContriller, its tween): the quest info and its
        /// button, the give-up button (asks, then gives the quest up), the mission name, and the
        /// finished label with its leave button.
        /// </summary>
        private static void BuildQuestRoot(GameObject uiRoot)
        {
            GameObject root = Child(uiRoot, "MissionPartyRoot");
            UIMissionPartyRootContriller quest = root.AddComponent<UIMissionPartyRootContriller>();
            quest.QuestTweener = root.AddComponent<UIPlayTween>();
            quest.QuestInfoInBattleScene = GamePrefabs.PartyDisplay(root, "QuestInfo");
            quest.QuestInfoButtonInBattleScene = GamePrefabs.Button(root, "QuestInfoButton");
            quest.QuestInfoButtonInBattleScene.onClick.Add(new EventDelegate(quest, "OnQuestInfoButtonClicked"));
            quest.QuestGiveUpButton = GamePrefabs.Button(root, "QuestGiveUpButton");
            quest.QuestGiveUpButton.onClick.Add(new EventDelegate(quest, "OnGiveUpQuestClicked"));
            quest.QuestFinishedLabel = Child(root, "QuestFinished").AddComponent<UILabel>();
            quest.MissionName = Child(root, "MissionName").AddComponent<UILabel>();
            quest.QuestFinishedLeaveButton = GamePrefabs.Button(root, "QuestFinishedLeaveButton");
            quest.QuestFinishedLeaveButton.onClick.Add(new EventDelegate(quest, "OnQuestFinishedButtonClicked"));
            // It stands off until the quest is finished (SetQuestFinishedSetting shows it).
            quest.QuestFinishedLeaveButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// The death menu (DeadMenu), its pages under a UIGroupManager: DieMenu (UIObjDie: the
        /// time label, the text, the confirm (revive) and give-up buttons), and CheckRelife and
        /// CheckGiveUp, both UIObjDieCheck (its text "objectInfo02" and "Time", yes and no
        /// buttons). Each page shows with a short tween.
        /// </summary>
        private static void BuildDeadMenu(GameObject uiRoot)
        {
            GameObject menu = Child(uiRoot, "DeadMenu");
            menu.AddComponent<DeadMenu>();
            UIGroupManager pages = menu.AddComponent<UIGroupManager>();
            pages.StartGroup = "DieMenu";

            GameObject diePage = Page(menu, "DieMenu");
            UIButton confirm = GamePrefabs.Button(diePage, "ButtonConfirm");
            UIButton giveUp = GamePrefabs.Button(diePage, "ButtonGiveUp");
            Component die = Script(diePage, "UIObjDie", "_timeLabel", Child(diePage, "Time").AddComponent<UILabel>(),
                "_label", Child(diePage, "Label").AddComponent<UILabel>(), "_buttonConfirm", confirm);
            confirm.onClick.Add(new EventDelegate((MonoBehaviour)die, "OnClickUseItem"));
            giveUp.onClick.Add(new EventDelegate((MonoBehaviour)die, "GiveUp"));
            GameObject checkPage = Page(menu, "DieCheck");
            Child(checkPage, "objectInfo02").AddComponent<UILabel>();
            Child(checkPage, "Time").AddComponent<UILabel>();
            UIObjDieCheck check = checkPage.AddComponent<UIObjDieCheck>();
            GamePrefabs.Button(checkPage, "ButtonYes", check, "Yes");
            GamePrefabs.Button(checkPage, "ButtonNo", check, "No");

            Group(menu, "DieMenu", die);
            Group(menu, "CheckRelife", check);
            Group(menu, "CheckGiveUp", check);
        }

        private static GameObject Page(GameObject parent, string name)
        {
            GameObject page = Child(parent, name);
            page.AddComponent<TweenAlpha>().duration = 0.1f;
            page.SetActive(false);
            return page;
        }

        private static void Group(GameObject manager, string name, Component page)
        {
            UIGroup group = manager.AddComponent<UIGroup>();
            group.GroupName = name;
            group.UIObjects = new[] { (UIObject)page };
            group.NeedTweenerForwardCallbackObjects = new UIObject[0];
            group.NeedTweenerReverseCallbackObjects = new UIObject[0];
        }
    }
}
