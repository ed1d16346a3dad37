// The battle map scene 40000101 (the map of quest 40101001) as its scene file would hold it, and
// the boot scene's battle controller (BattleSceneController), which runs every quest map.
using System.Collections.Generic;
using UnityEngine;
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
        }
    }
}
