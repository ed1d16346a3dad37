using System.Linq;
using OBDATEC;
using OBDATEC.ClientPlugin;
using Player;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;
using Zenlebex.WB;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The mission screen from the town (J03): the mission NPC's task menu opens it; a quest
    /// picked and started alone goes to its map.
    /// </summary>
    [Collection("Tables")]
    public class MissionTests : TownSession
    {
        internal const int Quest = 40101001;

        public MissionTests()
            : base("mission-test", BattleTests.LoadTables)
        {
        }

        internal static void Click(GameObject button, int frames = 15)
        {
            button.SendMessage("OnClick");
            FrameLoop.RunFrames(frames);
        }

        /// <summary>
        /// The yes or no of the two-button dialog up now.
        /// </summary>
        internal static void Answer(bool yes)
        {
            Message2ButtonManager dialog = GameObject.Find("UI Root/DoubleButtonInfo(Clone)").GetComponent<Message2ButtonManager>();
            if (yes)
            {
                dialog.OnClickOK();
            }
            else
            {
                dialog.OnClickCancel();
            }
            FrameLoop.RunFrames(15);
        }

        /// <summary>
        /// The main player walks up to the town's mission NPC (its sensor told, as the engine
        /// tells it, that the player is there) and presses the HUD's interact button, then the
        /// task menu's mission button; returns the mission screen on its main quests' chapters.
        /// </summary>
        internal static UIMissionPartyController OpenMissionScreen()
        {
            GameObject sensor = GameObject.Find("NPC_Mission/Interactive");
            Collider body = MainPlayerInfoComponent.Current.GetComponent<Collider>() ?? MainPlayerInfoComponent.Current.gameObject.AddComponent<CapsuleCollider>();
            sensor.SendMessage("OnTriggerStay", body);
            Assert.NotNull(AvatarHelper.Instance.UIInteractiveMenuToggle);
            Click(UIRootUISkillController.Instance.ActionUI.transform.Find("BtnInteractive").gameObject);
            Assert.True(FrameLoop.RunUntil(() => UIAllTaskMenuController.IsOpen && !UIAllTaskMenuController.IsInitSelf, 600));
            Click(UIAllTaskMenuController.Instance.MenuButton[0], 30);
            UIMissionPartyController screen = Object.FindObjectOfType<UIMissionPartyController>();
            Assert.NotNull(screen);
            return screen;
        }

        /// <summary>
        /// What the town's UIRootUtility asks on entry (not in the town scene yet): the story's
        /// guided quest, the only one the mission screen lets start.
        /// </summary>
        internal static void AskGuidedQuest(PlayerInfo player)
        {
            player.SendRPCGetValue("NextGuideQuestID");
            FrameLoop.RunFrames(15);
        }

        /// <summary>
        /// The first chapter, then the quest's button in its list.
        /// </summary>
        internal static void PickQuest(UIMissionPartyController screen, int quest)
        {
            Click(screen.Chapter.Grid.transform.GetChild(0).gameObject);
            Transform cell = screen.Quest.Table.transform.Find(quest.ToString());
            Assert.NotNull(cell);
            Click(cell.Find("Frame/Button").gameObject);
        }

        [Fact]
        public void AQuestPickedOnTheMissionScreenAndStartedAloneGoesToItsMap()
        {
            // The story's first quest (talking to the town's NPC) is done: the guided quest is this one.
            GameServerStandIn.Town.LastCompletedMainStory["pilot"] = Quest - 1;
            PlayerInfo player = TownSession.EnterTown("pilot");
            AskGuidedQuest(player);
            UIMissionPartyController screen = OpenMissionScreen();
            Assert.Equal("CH1", screen.Chapter.Grid.transform.GetChild(0).GetComponentInChildren<UILabel>().text);
            PickQuest(screen, Quest);
            Assert.Equal(Quest, SceneSwitcher.Instance.NextMapID);

            // Start: no auto party, then yes to starting at once; the screen closes and the quest
            // is accepted alone.
            Click(screen.QuestCheckedBtn);
            Answer(false);
            Answer(true);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.BattleMap
                && SceneManager.State == SceneControllerState.InGame, 900));
            Assert.Equal(Quest, Server.Battle.Instances.Values.Single().QuestID);
            Assert.Single(Server.Battle.Instances);
        }
    }
}
