// The battle map scene 40000101 (the map of quest 40101001) as its scene file would hold it, and
// the boot scene's battle controller (BattleSceneController), which runs every quest map.
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework;
using OBDATEC;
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
        /// whose action UI (UISkills) holds the nine skill-slot buttons (BtnSkillSlot1..9, each
        /// calling ClickSkillSlotN when clicked). The mission panel (MissionInformation) and the
        /// mobs' HP bars load into the UI root.
        /// </summary>
        private static void BuildBattleMap()
        {
            GameObject uiRoot = UIRootWithCamera();
            GameObject actionUI = Child(uiRoot, "ActionUI");

            actionUI.AddComponent<UIWidget>();
            UISkills skills = actionUI.AddComponent<UISkills>();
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
            Script(uiRoot, "OBDATEC.UIRootUISkillController", "_actionUI", skills);
            BuildDeadMenu(uiRoot);
            BuildQuestRoot(uiRoot);
        }

        /// <summary>
        /// The quest's side panel (UIMissionPartyRootContriller): the quest info and its button,
        /// the give-up button, and the finished label with its leave button.
        /// </summary>
        private static void BuildQuestRoot(GameObject uiRoot)
        {
            GameObject root = Child(uiRoot, "MissionPartyRoot");
            UIMissionPartyRootContriller quest = root.AddComponent<UIMissionPartyRootContriller>();
            quest.QuestInfoInBattleScene = Child(root, "QuestInfo").AddComponent<UIMissionPartyDisplay>();
            quest.QuestInfoButtonInBattleScene = Child(root, "QuestInfoButton").AddComponent<UIButton>();
            quest.QuestGiveUpButton = Child(root, "QuestGiveUpButton").AddComponent<UIButton>();
            quest.QuestFinishedLabel = Child(root, "QuestFinished").AddComponent<UILabel>();
            quest.QuestFinishedLeaveButton = Child(root, "QuestFinishedLeaveButton").AddComponent<UIButton>();
        }

        /// <summary>
        /// The death menu (DeadMenu), its pages under a UIGroupManager: DieMenu (UIObjDie: revive
        /// or give up, with the time label, the text and the confirm button), and CheckRelife and
        /// CheckGiveUp, both UIObjDieCheck (its text "objectInfo02" and "Time"). Each page shows
        /// with a short tween.
        /// </summary>
        private static void BuildDeadMenu(GameObject uiRoot)
        {
            GameObject menu = Child(uiRoot, "DeadMenu");
            menu.AddComponent<DeadMenu>();
            OBDATEC.UIGroupManager pages = menu.AddComponent<OBDATEC.UIGroupManager>();
            pages.StartGroup = "DieMenu";

            GameObject diePage = Page(menu, "DieMenu");
            GameObject confirm = Child(diePage, "ButtonConfirm");
            confirm.AddComponent<BoxCollider>();
            Component die = Script(diePage, "UIObjDie", "_timeLabel", Child(diePage, "Time").AddComponent<UILabel>(),
                "_label", Child(diePage, "Label").AddComponent<UILabel>(), "_buttonConfirm", confirm.AddComponent<UIButton>());
            GameObject checkPage = Page(menu, "DieCheck");
            Child(checkPage, "objectInfo02").AddComponent<UILabel>();
            Child(checkPage, "Time").AddComponent<UILabel>();
            Component check = checkPage.AddComponent<UIObjDieCheck>();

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
            OBDATEC.UIGroup group = manager.AddComponent<OBDATEC.UIGroup>();
            group.GroupName = name;
            group.UIObjects = new[] { (OBDATEC.UIObject)page };
            group.NeedTweenerForwardCallbackObjects = new OBDATEC.UIObject[0];
            group.NeedTweenerReverseCallbackObjects = new OBDATEC.UIObject[0];
        }
    }
}
