using OBDATEC;
using OBDATEC.ClientPlugin;
using Player;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;
using Zenlebex.WB;
using Object = UnityEngine.Object;
using CoinType = OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType;

namespace Game.Tests
{
    /// <summary>
    /// A raid from the town: the mission NPC's raid boss button opens the mission screen on
    /// the raid tab, whose raid shows its boss's HP from the server's answer (GetRaidBossHp) and,
    /// picked, its free plays left (GetRaidBossFreeTicket); the raid played, its boss hit and the
    /// raid given up, the raid shows the HP the boss has left and one free play fewer. With none
    /// left its start asks to use a raid ticket; with no ticket it offers the premium mall, whose
    /// item page sells one for diamonds; with a ticket it plays and spends it.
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

        /// <summary>
        /// The two-button dialog up now shows that text; its yes or no.
        /// </summary>
        private static void Answer(string text, bool yes)
        {
            Message2ButtonManager dialog = GameObject.Find("UI Root/DoubleButtonInfo(Clone)").GetComponent<Message2ButtonManager>();
            Assert.Equal(string.Format(Localization.Get(text), string.Empty), dialog.Message.text);
            MissionTests.Answer(yes);
        }

        /// <summary>
        /// The picked raid's start: past the free plays it asks to use a ticket (yes); then no
        /// auto party, and yes to start now, alone.
        /// </summary>
        internal static void StartAlone(UIMissionPartyController screen, bool ticket)
        {
            MissionTests.Click(screen.QuestCheckedBtn);
            if (ticket)
            {
                Answer("954", true);
            }
            Answer("469", false);
            Answer("870", true);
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
            // constant LargeRaid's 20. A party scene, it asks about an auto party (no), then to
            // start now (yes): it plays alone; the attack button hits its boss.
            MissionTests.Click(raid.transform.Find("Frame/Button").gameObject);
            UIMissionPartyController screen = Object.FindObjectOfType<UIMissionPartyController>();
            Assert.Equal("20/20", screen.APCostLabel.text);
            StartAlone(screen, false);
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

            Assert.Empty(LoggedExceptions);
        }

        [Fact]
        public void PastItsFreePlaysTheRaidAsksForATicketAndWithNoneOffersTheMallThatSellsOne()
        {
            GameServerStandIn.Town.LastCompletedMainStory["ticketer"] = 40101001;
            PlayerInfo player = TownSession.EnterTown("ticketer");
            player.SendRPCGetValue("NextGuideQuestID");
            FrameLoop.RunFrames(15);
            // The day's free plays are used up ("ticketer" stands for 20 plays); 150 diamonds.
            Server.Battle.RaidPlays["ticketer/" + Raid] = 20;
            Server.Shops.Grant(Server.FindAccount("ticketer").PlayingRole, CoinType.Diamond, 150);

            // Picked, the raid shows the tickets held, none. Its start asks to use one, then, as
            // there is none, offers to buy one: yes opens the premium page.
            RaidMissionBtnController raid = OpenRaidTab();
            UIMissionPartyController screen = Object.FindObjectOfType<UIMissionPartyController>();
            MissionTests.Click(raid.transform.Find("Frame/Button").gameObject);
            Assert.Equal("0", screen.APCostLabel.text);
            MissionTests.Click(screen.QuestCheckedBtn);
            Answer("954", true);
            Answer("956", true);
            Assert.True(FrameLoop.RunUntil(() => Object.FindObjectOfType<UIObjKakinPageUnite>() != null, 300));
            FrameLoop.RunFrames(15);
            UIObjKakinPageUnite page = Object.FindObjectOfType<UIObjKakinPageUnite>();
            Assert.Null(Object.FindObjectOfType<UIMissionPartyController>());

            // The item tab's ticket: its price, Buy, the check's Next; the server takes the 100
            // diamonds and puts the ticket in the bag.
            MissionTests.Click(page.LeftObj.transform.Find("ItemTab").gameObject);
            InfiniteKaKinBehavior row = (InfiniteKaKinBehavior)page.LeftObj.ItemPopulator.ItemBehaviorPool.Find(
                c => c.gameObject.activeSelf && ((InfiniteKaKinBehavior)c).KakinDataID == RaidTicket);
            Assert.Equal("Raid Ticket", row.transform.Find("KaKinName").GetComponent<UILabel>().text);
            MissionTests.Click(row.gameObject);
            Assert.Equal("100", page.RightObj.GachaGift.OneRoundLabel.text);
            TownSession.Press(page.RightObj.GachaGift, "Buy");
            FrameLoop.RunFrames(30);
            MissionTests.Click(Object.FindObjectOfType<InputKakinController>().GetComponentInParent<InputBaseController>().NextButton.gameObject, 30);
            Assert.Equal(1, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(RaidTicket, ItemFilterType.All));
            Assert.Equal("50", page.TopRightObj.DiamondLabel.text);

            // The page's return goes back to the town: the raid shows the ticket, asks to use it,
            // plays, and spends it.
            TownSession.Press(page.TopLeftObj, "Return");
            FrameLoop.RunFrames(15);
            Assert.Null(Object.FindObjectOfType<UIObjKakinPageUnite>());
            raid = OpenRaidTab();
            screen = Object.FindObjectOfType<UIMissionPartyController>();
            MissionTests.Click(raid.transform.Find("Frame/Button").gameObject);
            Assert.Equal("1", screen.APCostLabel.text);
            StartAlone(screen, true);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.RaidMap
                && SceneManager.State == SceneControllerState.InGame, 900));
            Assert.Equal(0, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(RaidTicket, ItemFilterType.All));
            Assert.Equal(21, Server.Battle.RaidPlays["ticketer/" + Raid]);
            Assert.Empty(LoggedExceptions);
        }
    }
}
