using System.Linq;
using LitJson;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using Player;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;
using Zenlebex.WB;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The mission screen from the town: the mission NPC's task menu opens it; a quest
    /// picked and started alone goes to its map; parties are joined from its party tab or made
    /// from its quest and started from the HUD's party panel, and their members meet in the map.
    /// </summary>
    [Collection("Tables")]
    public class MissionTests : TownSession
    {
        internal const int Quest = 40101001;
        private const int Potion = 20000001;

        public MissionTests()
            : base("mission-test", BattleTests.LoadTables)
        {
        }

        internal static void Click(GameObject button, int frames = 15)
        {
            TownSession.Tap(button);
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
                TownSession.Press(dialog, "OKButton");
            }
            else
            {
                TownSession.Press(dialog, "CancelButton");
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
            TownMainPage.WalkToNpc("NPC_Mission");
            Assert.NotNull(AvatarHelper.Instance.UIInteractiveMenuToggle);
            Click(UIRootUISkillController.Instance.ActionUI.transform.Find("BtnInteractive").gameObject);
            Assert.True(FrameLoop.RunUntil(() => UIAllTaskMenuController.IsOpen && !UIAllTaskMenuController.IsInitSelf, 600));
            Click(UIAllTaskMenuController.Instance.MenuButton[0], 30);
            UIMissionPartyController screen = Object.FindObjectOfType<UIMissionPartyController>();
            Assert.NotNull(screen);
            return screen;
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

        /// <summary>
        /// The quest map's opening drama (the story quest's mission element names drama group 1)
        /// plays; its skip button ends it, and the quest starts.
        /// </summary>
        internal static void SkipOpeningDrama()
        {
            Assert.True(FrameLoop.RunUntil(() => DramaManager.Instance.State == DramaManager.DramaState.Pause, 300));
            Click(DramaManager.Instance.SkipButton.gameObject);
        }

        [Fact]
        public void AQuestPickedOnTheMissionScreenAndStartedAloneOpensItsMapWithItsDrama()
        {
            // The story's first quest (talking to the town's NPC) is done: the guided quest is this one.
            GameServerStandIn.Town.LastCompletedMainStory["pilot"] = Quest - 1;
            PlayerInfo player = TownSession.EnterTown("pilot");
            UIMissionPartyController screen = OpenMissionScreen();
            Assert.Equal(Localization.Get("CH1"), screen.Chapter.Grid.transform.GetChild(0).GetComponentInChildren<UILabel>().text);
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

            // The mission's opening drama plays; the quest waits for it (no kill target yet).
            Assert.True(FrameLoop.RunUntil(() => DramaManager.Instance.State == DramaManager.DramaState.Pause, 300));
            Assert.Equal(0, UIMissionInformation.Instance.Option.MissionElementIndex);
            // A tap plays its next cue; the skip button ends it, the client reports it over and
            // the quest starts: the panel shows the kill target, none of three yet.
            TownSession.Tap(DramaManager.Instance.DramaTrigger.gameObject);
            Assert.True(FrameLoop.RunUntil(() => DramaManager.Instance.State == DramaManager.DramaState.Pause, 300));
            Assert.True(Server.Battle.Instances.Values.Single().Members.Single().WatchingOpening);
            Click(DramaManager.Instance.SkipButton.gameObject);
            Assert.False(DramaManager.Instance.Controller.activeSelf);
            FrameLoop.RunFrames(5, 1f);
            Assert.Equal(30000001, UIMissionInformation.Instance.Option.MissionElementIndex);
            MissionTargetKillController kills = Object.FindObjectOfType<MissionTargetKillController>();
            Assert.Equal("0", kills.CountLabels[0].text);
            Assert.Equal("3", kills.MaxLabels[0].text);
        }
    

        [Fact]
        public void AQuestIsRefusedWithoutItsAPAndSpendsItWhenStarted()
        {
            GameServerStandIn.Town.LastCompletedMainStory["tired"] = Quest - 1;
            Server.Menus.GmLevels["tired"] = 1;
            PlayerInfo player = TownSession.EnterTown("tired");
            // Play has left 3 AP ("ap" stands for what play spends); the quest costs 5.
            player.SendRPCSendGMCommand("ap 3");
            FrameLoop.RunFrames(15);
            UIMissionPartyController screen = OpenMissionScreen();
            PickQuest(screen, Quest);
            Click(screen.QuestCheckedBtn);
            Answer(false);
            Answer(true);
            Assert.Equal("Not enough AP.", GameObject.Find("UI Root/UIWarningInfo(Clone)/Info").GetComponent<UILabel>().text);
            Assert.Empty(Server.Battle.Instances);
            Assert.Equal(GameScenes.Town, SceneManager.Instance.CurrentSceneName);

            // With 7 AP it starts and leaves 2.
            player.SendRPCSendGMCommand("ap 7");
            FrameLoop.RunFrames(15);
            screen = OpenMissionScreen();
            PickQuest(screen, Quest);
            Click(screen.QuestCheckedBtn);
            Answer(false);
            Answer(true);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.BattleMap, 900));
            Assert.Equal(2, Server.AP.APOf(Server.FindAccount("tired").PlayingRole));
        }

        /// <summary>
        /// Slash learnt and set in the first skill slot, as the skill pages do.
        /// </summary>
        private static PlayerInfo LearnSlash(PlayerInfo player)
        {
            player.SendRPCLearnSkill(BattleMapTests.Slash);
            FrameLoop.RunFrames(5);
            BasePlayerInfoMediator<SkillMediator>.Instance.SendChangeSkillSlot(0, BattleMapTests.Slash);
            FrameLoop.RunFrames(5);
            return player;
        }

        /// <summary>
        /// The HUD's first skill slot pressed until the quest's mobs are down.
        /// </summary>
        private static void ClearQuest(PlayerInfo player)
        {
            FrameLoop.RunFrames(5, 1f);
            GameObject slot = GameObject.Find("BtnSkillSlot1");
            for (int i = 0; i < 200 && !player.IsFinishedNormal(Quest); i++)
            {
                slot.SendMessage("OnPress", true);
                slot.SendMessage("OnPress", false);
                FrameLoop.RunFrames(4, 1f);
            }
            Assert.True(player.IsFinishedNormal(Quest));
        }

        /// <summary>
        /// The result screen of a cleared quest, its money counted (its confirm button shown).
        /// </summary>
        internal static UIMissionReward WaitForResult()
        {
            UIMissionReward result = null;
            Assert.True(FrameLoop.RunUntil(() => (result = Object.FindObjectOfType<UIMissionReward>()) != null && result.IsReady && result.Page1Element[10].activeSelf, 600));
            return result;
        }

        /// <summary>
        /// The result screen's confirm button: on the first page it shows the items (the button
        /// shows again once they are), on the second it takes the result.
        /// </summary>
        internal static void ConfirmResult(UIMissionReward result)
        {
            Click(result.Page1Element[10]);
            FrameLoop.RunUntil(() => result == null || result.Page1Element[10].activeSelf, 300);
        }

        [Fact]
        public void TheStoryQuestClearedPaysItsRewardsAndTheRaidIsThenPlayed()
        {
            PlayerInfo player = LearnSlash(TownSession.EnterTown("story"));
            UIMissionPartyController screen = OpenMissionScreen();
            PickQuest(screen, Quest);
            // The story quest's cell shows no raid boss HP.
            Assert.DoesNotContain(screen.Quest.Table.transform.Find(Quest.ToString()).GetComponentsInChildren<UILabel>(), l => l.text.EndsWith("%"));
            Click(screen.QuestCheckedBtn);
            Answer(false);
            Answer(true);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.BattleMap
                && SceneManager.State == SceneControllerState.InGame, 900));
            SkipOpeningDrama();
            // The quest's start animation over, the attack button, tapped until its mobs are down.
            FrameLoop.RunFrames(5, 1f);
            Transform attack = UIRootUISkillController.Instance.ActionUI.transform.Find("BtnAttack");
            for (int i = 0; i < 100 && !player.IsFinishedNormal(Quest); i++)
            {
                Click(attack.gameObject);
            }
            // The HUD shows the player's HP as the server has it, the mobs' hits taken.
            GameServerStandIn.Battle.Member self = Server.Battle.Instances.Values.Single().Members.Single();
            Assert.True(self.HP < self.HPMax);
            Assert.Equal(self.HP + "/" + self.HPMax, UIRootUISkillController.Instance.ActionUI.transform.Find("HPValue").GetComponent<UILabel>().text);
            // The result screen counts the quest's money; its confirm button shows its item
            // (Mission_Reward 70000001: 100 money, a potion), which the player now holds. Cleared
            // within the scene's RankS seconds, the quest ranks S.
            UIMissionReward result = WaitForResult();
            Assert.Equal("Mission Result", result.Title.text);
            Assert.Equal("shareUI_word_S", result.Rank.spriteName);
            Assert.Equal(new[] { "Money", "100" }, new[] { result.RewardDisplayerPage1[1].NameLabel.text, result.RewardDisplayerPage1[1].ValueLabel.text });
            Assert.Equal(1, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(Potion, ItemFilterType.All));
            Assert.Equal(200, Server.Shops.PurseOf(Server.FindAccount("story").PlayingRole)[OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType.GameCoin]);
            ConfirmResult(result);
            OBDATEC.UIMissionRewardIconController icon = result.ItemGrid.GetComponentInChildren<OBDATEC.UIMissionRewardIconController>();
            Assert.Equal(new[] { Potion, 1 }, new[] { icon.ItemID, icon.ItemCount });
            Assert.Equal("Quest Items", result.Page2TitleLabel[1].text);
            Click(result.Page1Element[10]);
            WaitForTown();

            // Back in the town the quest is known finished: the story has no guided quest left and
            // the raid is picked and played.
            player = Services.View.MainPlayer;
            Assert.True(player.IsFinishedNormal(Quest));
            Assert.True(FrameLoop.RunUntil(() => AvatarHelper.Instance.NextGuideSceneGroupID == 0, 300));
            RaidMissionBtnController raid = RaidTests.OpenRaidTab();
            Assert.Equal("Raid", raid.GetComponentsInChildren<UILabel>(true)[0].text);
            MissionTests.Click(raid.transform.Find("Frame/Button").gameObject);
            RaidTests.StartAlone(Object.FindObjectOfType<UIMissionPartyController>(), false);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.RaidMap
                && SceneManager.State == SceneControllerState.InGame, 900));
            FrameLoop.RunFrames(5, 1f);
            Assert.Single(Singleton<UnitySpawnContainer>.Instance.MobComponents);
            Assert.Single(Object.FindObjectsOfType<OBDATEC.UITargetHPBar>());
            // A hit in this second quest map shows its damage too; nothing went wrong on the way.
            GameObject.Find("BtnSkillSlot1").SendMessage("OnPress", true);
            FrameLoop.RunFrames(6, 1f);
            Assert.Empty(LoggedExceptions);
        }

        [Fact]
        public void APartyJoinedFromThePartyListStartsAndItsMembersMeetInTheQuestMap()
        {
            GameServerStandIn.Town.LastCompletedMainStory["joiner"] = Quest - 1;
            PlayerInfo player = TownSession.EnterTown("joiner");
            // Another player makes a party for the quest (auto party, as his mission screen sends it).
            OtherClient captain = new OtherClient("captain");
            JsonData accept = new JsonData();
            accept["SceneMainID"] = Quest;
            accept["IsAutoParty"] = 0;
            accept["MatchID"] = string.Empty;
            captain.MiscCmd(PlayerInfoRPC_MiscCmd.Quest, new long[] { (long)MissionStateIndex.AcceptQuest }, accept.ToJson());

            // With no party the HUD's party panel offers no leave button.
            Assert.False(UIMissionPartyRootContriller.Instance.PartyLeaveButton.gameObject.activeInHierarchy);
            // The mission screen's party tab lists it; its cell opens it (its join button shows
            // only then), the join button joins.
            UIMissionPartyController screen = OpenMissionScreen();
            Assert.False(screen.PartyDecisionButton.gameObject.activeInHierarchy);
            Click(screen.PartyButton.gameObject);
            UIMissionPartyBehavior cell = screen.ItemPopulator.ItemBehaviorPool.Find(c => c.gameObject.activeSelf) as UIMissionPartyBehavior;
            Assert.Equal("captain", cell.PartyDisplayer.CaptainName.text);
            Assert.Equal("1/4", cell.PartyDisplayer.CurTeamMemberCount.text);
            Click(cell.gameObject);
            Assert.True(screen.PartyDecisionButton.gameObject.activeSelf);
            Click(screen.PartyDecisionButton.gameObject);
            Answer(true);
            Assert.Equal(new[] { "captain", "joiner" }, player.CurMatchData.MemberList.Select(m => m.PlayerName));

            // The HUD's party panel: ready (yes to its question); the captain starts.
            Click(UIMissionPartyRootContriller.Instance.PartySetReadyButton.gameObject);
            Answer(true);
            Assert.True(player.CurMatchData.MemberList[1].IsReady);
            captain.MiscCmd(PlayerInfoRPC_MiscCmd.SetMatchStartQuest, new long[] { (long)MatchReadyState.Ready }, string.Empty);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.BattleMap
                && SceneManager.State == SceneControllerState.InGame, 900));
            GameServerStandIn.Battle.Instance instance = Server.Battle.Instances.Values.First();
            Assert.Equal(2, instance.Members.Count(m => m.Loaded));
            // Each sees the other in the map.
            captain.Pump();
            Assert.True(FrameLoop.RunUntil(() => Spawned("captain") != null, 100));
        }

        [Fact]
        public void APartyMadeOnTheMissionScreenIsStartedFromTheHudsPartyPanel()
        {
            GameServerStandIn.Town.LastCompletedMainStory["leader"] = Quest - 1;
            PlayerInfo player = TownSession.EnterTown("leader");
            UIMissionPartyController screen = OpenMissionScreen();
            PickQuest(screen, Quest);
            // Start: yes to auto party makes a party with the player as captain.
            Click(screen.QuestCheckedBtn);
            Answer(true);
            Assert.Equal("leader", player.CurMatchData.CaptainData.PlayerName);

            // Another player joins it and is ready; the panel's start button (yes) takes both.
            Server.Menus.GmLevels["member"] = 1;
            OtherClient member = JoinReady("member");
            Assert.True(player.CurMatchData.MemberList[1].IsReady);
            // The HUD's party panel (the party is the player's team) lists it, captain first, and
            // marks who is ready; the start button shows once all are, the captain too.
            UIMissionPartyRootContriller panel = UIMissionPartyRootContriller.Instance;
            Assert.Equal("leader", player.TeamData.CaptainName);
            Assert.Equal(new[] { "leader", "member", "", "" }, panel.PartyMemberDisplayer.MemberName.Select(l => l.text));
            Assert.Equal("2/4", panel.PartyMemberCount.text);
            Assert.Equal(new[] { false, true, false, false }, panel.PartyMemberReadySprite.Select(s => s.gameObject.activeSelf));
            Assert.False(panel.PartyStartQuestButton.gameObject.activeSelf);
            Click(panel.PartySetReadyButton.gameObject);
            Answer(true);
            Assert.True(panel.PartyMemberReadySprite[0].gameObject.activeSelf);
            Assert.True(panel.PartyStartQuestButton.gameObject.activeSelf);
            // Play has left the member 3 AP ("ap" stands for what play spends), the quest costs
            // 5: the start is refused before any count-down; with 7 it goes.
            member.Call(PlayerInfoRPC.SendGMCommand, "ap 3");
            Click(panel.PartyStartQuestButton.gameObject);
            Answer(true);
            Assert.Equal("Not every team member can play this quest.", UIWarningInfo.Instance.DialogueLabel.text);
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");
            FrameLoop.RunFrames(30);
            Assert.Empty(Server.Battle.Instances);
            Assert.Equal(GameScenes.Town, SceneManager.Instance.CurrentSceneName);
            member.Call(PlayerInfoRPC.SendGMCommand, "ap 7");
            Click(panel.PartyStartQuestButton.gameObject);
            Answer(true);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.BattleMap
                && SceneManager.State == SceneControllerState.InGame, 900));
            member.Pump();
            Assert.Equal(2, Server.Battle.Instances.Values.First().Members.Count(m => m.Loaded));
        }

        /// <summary>
        /// Another player joins the one party (as his mission screen sends it) and is ready.
        /// </summary>
        private OtherClient JoinReady(string name)
        {
            OtherClient member = new OtherClient(name);
            JsonData join = new JsonData();
            join["SceneMainID"] = Quest;
            join["IsAutoParty"] = 2;
            join["MatchID"] = Server.Battle.Matches.Single().ID.ToString();
            member.MiscCmd(PlayerInfoRPC_MiscCmd.Quest, new long[] { (long)MissionStateIndex.AcceptQuest }, join.ToJson());
            member.MiscCmd(PlayerInfoRPC_MiscCmd.SetMatchReady, new long[] { (long)MatchReadyState.Ready }, string.Empty);
            FrameLoop.RunFrames(15);
            return member;
        }

        /// <summary>
        /// Slash learnt, a party made on the mission screen for the quest, another player joined
        /// and ready; the HUD's party panel readies the captain and starts it, and the opening
        /// drama is skipped.
        /// </summary>
        private void StartParty(string account)
        {
            PlayerInfo player = LearnSlash(TownSession.EnterTown(account));
            UIMissionPartyController screen = OpenMissionScreen();
            PickQuest(screen, Quest);
            Click(screen.QuestCheckedBtn);
            Answer(true);
            JoinReady(account + "-mate");
            Click(UIMissionPartyRootContriller.Instance.PartySetReadyButton.gameObject);
            Answer(true);
            Click(UIMissionPartyRootContriller.Instance.PartyStartQuestButton.gameObject);
            Answer(true);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.BattleMap
                && SceneManager.State == SceneControllerState.InGame, 900));
            SkipOpeningDrama();
        }

        private static void WaitForTown()
        {
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.Town
                && SceneManager.State == SceneControllerState.InGame, 900));
            FrameLoop.RunFrames(15);
        }

        [Fact]
        public void APartyWhoseTimeRanOutIsLeft()
        {
            StartParty("slowpoke");
            FrameLoop.RunFrames(SceneMain.Data[Quest].RankB + 5, 1f);
            WaitForTown();
            Assert.Empty(Server.Battle.Matches);
            Assert.Null(Services.View.MainPlayer.CurMatchData);
            Assert.Equal(string.Empty, PlayerPrefs.GetString("slowpokeMatchData"));
        }

        [Fact]
        public void APartyBackInTheTownAfterItsClearIsSentItsTeamAndCanBeLeft()
        {
            StartParty("winner");
            ClearQuest(Services.View.MainPlayer);
            UIMissionReward result = WaitForResult();
            ConfirmResult(result);
            ConfirmResult(result);
            WaitForTown();
            Assert.Equal("winner", Services.View.MainPlayer.TeamData.CaptainName);
            // The town's HUD answers once the town's start is over.
            UIButton leave = UIMissionPartyRootContriller.Instance.PartyLeaveButton;
            Assert.True(FrameLoop.RunUntil(() => leave.isEnabled, 600));
            Click(leave.gameObject);
            Assert.Equal(new[] { "Disband the party?", "Disband" }, new[] { Message2ButtonManager.Instance.Message.text, Message2ButtonManager.Instance.Type.text });
            Answer(true);
            Assert.Equal(new[] { "winner-mate" }, Server.Battle.Matches.Single().Members.Select(m => m.Role.Name));
            Assert.Null(Services.View.MainPlayer.TeamData);
            Assert.Empty(LoggedExceptions);
        }

        [Fact]
        public void TheBagAndTheWornEquipAreThereAgainBackInTheTown()
        {
            const int Ring = 20010001;
            Server.Menus.GmLevels["packer"] = 1;
            PlayerInfo player = BattleMapTests.EnterBattleMap("packer");
            player.SendRPCSendGMCommand("additem " + Ring);
            player.SendRPCSendGMCommand("additem " + Potion + " 3");
            FrameLoop.RunFrames(15);
            ContainerMediator bag = BasePlayerInfoMediator<ContainerMediator>.Instance;
            BasePlayerInfoMediator<EquipMediator>.Instance.SendEquipOperation(EquipOperation.On, (Equip)bag.GetItem(ContainerMediator.BackPack, 0));
            FrameLoop.RunFrames(15);
            // The quest panel's give-up button, yes, and back in the town.
            Click(GameObject.Find("QuestGiveUpButton"));
            Answer(true);
            WaitForTown();
            TownMainPage main = new TownMainPage();
            main.Press("BtnItem");
            FrameLoop.RunFrames(30);
            Assert.Equal(new[] { Ring.ToString(), Potion.ToString() }, Object.FindObjectOfType<UIObjItemList>().GetComponentsInChildren<BackPackItemBehaviorNew>()
                .OrderBy(row => row.ItemDataIndex).Select(row => row.ItemID));
            Equip ring = BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos((EquipPosType)EquipData.Data[Ring].EquipPos);
            Assert.Equal(new[] { ((EquipPosType)EquipData.Data[Ring].EquipPos).ToString() }, ring.EquipingPos);
        }

        [Fact]
        public void PlayersOfAnotherInstanceOfTheMapDoNotMeet()
        {
            PlayerInfo player = TownSession.EnterTown("loner");
            BattleTests.Accept(player, Quest, 1, string.Empty);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.BattleMap
                && SceneManager.State == SceneControllerState.InGame, 900));
            OtherClient stranger = new OtherClient("stranger");
            JsonData accept = new JsonData();
            accept["SceneMainID"] = Quest;
            accept["IsAutoParty"] = 1;
            accept["MatchID"] = string.Empty;
            stranger.MiscCmd(PlayerInfoRPC_MiscCmd.Quest, new long[] { (long)MissionStateIndex.AcceptQuest }, accept.ToJson());
            stranger.Pump();
            Assert.Equal(2, Server.Battle.Instances.Values.Distinct().Count(i => i.Members.Single().Loaded));
            FrameLoop.RunFrames(30);
            Assert.Null(Spawned("stranger"));
        }
}
}
