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
    /// A raid (J03) from the town: the mission NPC's raid boss button opens the mission screen on
    /// the raid tab, whose raid shows its boss's HP from the server's answer (GetRaidBossHp) and,
    /// picked, its free plays left (GetRaidBossFreeTicket); the raid played, its boss hit and the
    /// raid given up, the raid shows the HP the boss has left and one free play fewer; with none
    /// left and no ticket its start is refused, with a ticket it plays and spends it.
    /// </summary>
    [Collection("Tables")]
    public class RaidTests : TownSession
    {
        internal const int Raid = 40301001;
        private const int RaidTicket = 20009005;

        public RaidTests()
            : base("raid-test", BattleTests.LoadTables)
        {
        }

        /// <summary>
        /// The NPC's task menu, its raid boss button, the first chapter: the raid's cell.
        /// </summary>
        internal static RaidMissionBtnController OpenRaidTab()
        {
            TownMainPage.WalkToNpc("NPC_Mission");
            MissionTests.Click(UIRootUISkillController.Instance.ActionUI.transform.Find("BtnInteractive").gameObject);
            Assert.True(FrameLoop.RunUntil(() => UIAllTaskMenuController.IsOpen && !UIAllTaskMenuController.IsInitSelf, 600));
            MissionTests.Click(UIAllTaskMenuController.Instance.MenuButton[1], 30);
            UIMissionPartyController screen = Object.FindObjectOfType<UIMissionPartyController>();
            MissionTests.Click(screen.Chapter.Grid.transform.GetChild(0).gameObject);
            return screen.Quest.Table.transform.Find(Raid.ToString()).GetComponent<RaidMissionBtnController>();
        }

        [Fact]
        public void TheRaidShowsItsBossHpAndFreePlaysFromTheServersAnswers()
        {
            // The story's quests are done: no guided quest holds the mission screen to itself.
            GameServerStandIn.Town.LastCompletedMainStory["raider"] = 40101001;
            PlayerInfo player = TownSession.EnterTown("raider");
            // The town's sequence takes the first quest as unfinished (the client's record of
            // finished quests is empty at entry) and does not ask the server: the test asks it.
            player.SendRPCGetValue("NextGuideQuestID");
            FrameLoop.RunFrames(15);
            // The boss has 69 of its 100 HP left.
            Server.Battle.RaidBosses[Raid] = new long[] { 69, 100 };
            RaidMissionBtnController raid = OpenRaidTab();
            Assert.Equal("69/100", raid.HpLabel.text);

            // Picked, the raid shows its free plays from the server's answer: none used of the
            // constant LargeRaid's 20. It starts at once, alone; the attack button hits its boss.
            MissionTests.Click(raid.transform.Find("Frame/Button").gameObject);
            UIMissionPartyController screen = Object.FindObjectOfType<UIMissionPartyController>();
            Assert.Equal("20/20", screen.APCostLabel.text);
            MissionTests.Click(screen.QuestCheckedBtn);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.RaidMap
                && SceneManager.State == SceneControllerState.InGame, 900));
            FrameLoop.RunFrames(5, 1f);
            // The boss stands with its HP bar, and its head bar (UIBossBar) shows its name and HP.
            Assert.Single(Object.FindObjectsOfType<OBDATEC.UITargetHPBar>());
            UIBossBar bossBar = Object.FindObjectOfType<UIBossBar>();
            Assert.True(bossBar.gameObject.activeInHierarchy);
            Assert.Equal("Raid Dummy", bossBar.NameLabel.text);
            Assert.Equal(0.69f, bossBar.BloodSlider.value, 3);
            MissionTests.Click(UIRootUISkillController.Instance.ActionUI.transform.Find("BtnAttack").gameObject);
            Assert.Equal(59, Server.Battle.RaidBosses[Raid][0]);
            Assert.Equal(0.59f, bossBar.BloodSlider.value, 3);

            // Given up, back in the town: the raid shows the HP its boss has left, and one free
            // play used, picked again too.
            TownSession.Tap(GameObject.Find("QuestGiveUpButton"));
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/DoubleButtonInfo(Clone)") != null, 300));
            MissionTests.Answer(true);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.Town
                && SceneManager.State == SceneControllerState.InGame, 900));
            // The raid's mobs went with its map.
            Assert.Empty(Singleton<UnitySpawnContainer>.Instance.MobComponents);
            raid = OpenRaidTab();
            Assert.Equal("59/100", raid.HpLabel.text);
            Assert.Equal("59%", raid.HpPercent.text);
            screen = Object.FindObjectOfType<UIMissionPartyController>();
            MissionTests.Click(raid.transform.Find("Frame/Button").gameObject);
            Assert.Equal("19/20", screen.APCostLabel.text);
            MissionTests.Click(screen.QuestReturnBtn);
            MissionTests.Click(screen.Chapter.Grid.transform.GetChild(0).gameObject);
            MissionTests.Click(screen.Quest.Table.transform.Find(Raid + "/Frame/Button").gameObject);
            Assert.Equal("19/20", screen.APCostLabel.text);

            // With the day's free plays used up ("raider" stands for 19 more plays), the raid
            // shows the tickets held, none, and its start is refused (back in the town, the test
            // asks for the guided quest again, as at entry).
            Server.Battle.RaidPlays["raider/" + Raid] = 20;
            MainPlayerInfoComponent.Current.PlayerInfo.SendRPCGetValue("NextGuideQuestID");
            FrameLoop.RunFrames(15);
            MissionTests.Click(screen.QuestReturnBtn);
            MissionTests.Click(screen.Chapter.Grid.transform.GetChild(0).gameObject);
            MissionTests.Click(screen.Quest.Table.transform.Find(Raid + "/Frame/Button").gameObject);
            Assert.Equal("0", screen.APCostLabel.text);
            MissionTests.Click(screen.QuestCheckedBtn);
            Assert.True(FrameLoop.RunUntil(() => UIWarningInfo.Instance != null && UIWarningInfo.Instance.gameObject.activeSelf, 300));
            Assert.Equal("Not enough raid tickets.", UIWarningInfo.Instance.DialogueLabel.text);
            Assert.Empty(Server.Battle.Instances);
            Assert.Equal(20, Server.Battle.RaidPlays["raider/" + Raid]);

            // With a raid ticket (the constant's Value02) the raid shows it, plays, and spends it.
            Assert.True(Server.Items.AddItem(Server.FindClient(Server.FindAccount("raider").PlayingRole), RaidTicket, 1));
            FrameLoop.RunFrames(15);
            raid = OpenRaidTab();
            screen = Object.FindObjectOfType<UIMissionPartyController>();
            MissionTests.Click(raid.transform.Find("Frame/Button").gameObject);
            Assert.Equal("1", screen.APCostLabel.text);
            MissionTests.Click(screen.QuestCheckedBtn);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.RaidMap
                && SceneManager.State == SceneControllerState.InGame, 900));
            Assert.Equal(0, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(RaidTicket, ItemFilterType.All));
            Assert.Equal(21, Server.Battle.RaidPlays["raider/" + Raid]);
            Assert.Empty(LoggedExceptions);
        }
    }
}
