using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using Player;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using Zenlebex.Framework;
using Zenlebex.WB;

namespace Game.Tests
{
    /// <summary>
    /// Quest parties: the party screens' calls as PlayerInfo sends them, answered by the
    /// game-server stand-in and kept by the player's CurMatchData.
    /// </summary>
    [Collection("Tables")]
    public class BattleTests : TownSession
    {
        private const int PartyQuest = 40101001;

        public BattleTests()
            : base("battle-test", LoadTables)
        {
        }

        internal static void LoadTables()
        {
            DataUtility.ForceInit(global::Common.ResourceModeType.Resource);
            BaseData.RegisterLoader(new ClientFileLoaderFromResource());
            DataUtility.LoadAllAttributes(global::Common.ResourceModeType.Resource);
        }

        /// <summary>
        /// What UIMissionElement.AcceptQuest sends.
        /// </summary>
        internal static void Accept(PlayerInfo player, int quest, int isAutoParty, string matchID)
        {
            JsonData json = new JsonData();
            json["SceneMainID"] = quest;
            json["IsAutoParty"] = isAutoParty;
            json["MatchID"] = matchID;
            json["MissionElementID"] = -1;
            player.SendRPCQuest(new long[] { (long)MissionStateIndex.AcceptQuest }, json.ToJson());
            FrameLoop.RunFrames(15);
        }

        private static string Answer(PlayerInfo player, PlayerInfoRPC_MiscAck code, Action send)
        {
            string text = null;
            player.SetMiscAckHandler(code, (args, json) => text = json);
            send();
            FrameLoop.RunFrames(15);
            return text;
        }

        [Fact]
        public void PartyQuestMakesAMatchTheListShowsAndLeavingClearsIt()
        {
            PlayerInfo player = TownSession.EnterTown("captain");
            // UIMissionElement.AcceptQuest marks the quest played for the main player, then sends.
            PlayedListUtility.AddSceneToPlayedList(PartyQuest, string.Empty);
            Assert.Equal(PartyQuest + ",", PlayerPrefs.GetString("captain_PlayedList"));
            Accept(player, PartyQuest, 0, string.Empty);
            Assert.Equal("captain", player.CurMatchData.CaptainData.PlayerName);
            Assert.False(player.CurMatchData.CaptainData.IsReady);

            player.SendRPCSetMatchReady(MatchReadyState.Ready, string.Empty);
            FrameLoop.RunFrames(15);
            Assert.True(player.CurMatchData.MemberList[0].IsReady);

            // The party screen's list of open parties, read as UIMissionPartyController and
            // UIMissionPartyBehavior read it.
            string list = Answer(player, PlayerInfoRPC_MiscAck.OnGetMatchData,
                () => player.SendRPCToGetQuestPartyList(MissionStateIndex.GetMatchList, new List<int> { PartyQuest }, string.Empty));
            List<Dictionary<string, object>> parties = ListOfDictCodec.Decode(NormalDictCodec.Decode(list)[PartyQuest.ToString()].ToString());
            Assert.Single(parties);
            int quest = 0;
            Guid guid = Guid.Empty;
            global::Protocol.MatchData listed = global::Protocol.MatchData.Decode(parties[0]["MemberList"].ToString(), ref quest, ref guid);
            Assert.Equal(PartyQuest, quest);
            Assert.Equal(parties[0]["ID"], guid.ToString());
            Assert.True(listed.CaptainData.IsReady);

            player.SendRPCTeam(new long[] { (long)TeamCmdIndex.LeaveTeam }, string.Empty);
            FrameLoop.RunFrames(15);
            Assert.Null(player.CurMatchData);
            Assert.Null(player.TeamData);
            Assert.Empty(Server.Battle.Matches);
            Assert.Equal(string.Empty, PlayerPrefs.GetString("captainMatchData"));
        }
    }

    /// <summary>
    /// The quest map from the town: a teleport point starts the quest, the battle map loads under
    /// BattleSceneController and its mobs spawn; the HUD's skill slot casts until the kill
    /// condition is met, and the cleared quest sends the player back to the town.
    /// </summary>
    [Collection("Tables")]
    public class BattleMapTests : TownSession
    {
        private const int Quest = 40101001;
        internal const int Slash = 10000101;

        public BattleMapTests()
            : base("battle-map-test", BattleTests.LoadTables)
        {
        }

        /// <summary>
        /// Enters the town, learns Slash and sets it in the first skill slot (as the skill pages
        /// do), then steps on a town teleport point leading to the quest's map.
        /// </summary>
        internal static PlayerInfo EnterBattleMap(string account)
        {
            PlayerInfo player = TownSession.EnterTown(account);
            player.SendRPCLearnSkill(Slash);
            FrameLoop.RunFrames(5);
            BasePlayerInfoMediator<SkillMediator>.Instance.SendChangeSkillSlot(0, Slash);
            FrameLoop.RunFrames(5);
            return StepOnQuestGate();
        }

        /// <summary>
        /// The player steps on the town's gate to the quest map.
        /// </summary>
        internal static PlayerInfo StepOnQuestGate()
        {
            MainPlayerInfoComponent.Current.transform.position = GameObject.Find(GameScenes.QuestGate).transform.position;
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.BattleMap
                && SceneManager.State == SceneControllerState.InGame, 900));
            MissionTests.SkipOpeningDrama();
            // The quest's start animation plays, then the HUD shows again.
            FrameLoop.RunFrames(5, 1f);
            return Services.View.MainPlayer;
        }

        private static void Press(GameObject button)
        {
            button.SendMessage("OnPress", true);
            button.SendMessage("OnPress", false);
            FrameLoop.RunFrames(4, 1f);
        }

        [Fact]
        public void TeleportPointLeadsToTheQuestMapWhereTheSkillSlotKillsItsMobs()
        {
            PlayerInfo player = EnterBattleMap("hero");
            Assert.Equal(3, Singleton<UnitySpawnContainer>.Instance.MobComponents.Count);
            // The quest's start voice: the player's (the mobs, whose voice their model names, are no NPCs to join in).
            Assert.Equal("AO_Male_02_MissionStart_01", MainPlayerInfoComponent.Current.GetComponent<VoiceController>().CurrentPlay);
            Assert.All(Singleton<UnitySpawnContainer>.Instance.MobComponents.Values, mob => Assert.Equal(301, mob.GetComponent<VoiceController>().VoiceID));
            // The HUD offers no main menu here; the finished quest's leave button waits for the quest's end.
            Assert.False(UIRootUISkillController.Instance.ActionUI.transform.Find("BtnMainUI").gameObject.activeInHierarchy);
            Assert.False(UIMissionPartyRootContriller.Instance.QuestFinishedLeaveButton.gameObject.activeInHierarchy);
            // The quest info button shows the quest's description.
            Click(UIMissionPartyRootContriller.Instance.QuestInfoButtonInBattleScene);
            Assert.Equal("Defeat the training dummies before the time runs out.", UIMissionPartyRootContriller.Instance.QuestInfoInBattleScene.QuestDes.text);
            // The mission panel shows the kill target: none of three yet.
            Assert.Equal(30000001, UIMissionInformation.Instance.Option.MissionElementIndex);
            MissionTargetKillController kills = Object.FindObjectOfType<MissionTargetKillController>();
            Assert.Equal("0", kills.CountLabels[0].text);
            Assert.Equal("3", kills.MaxLabels[0].text);

            // A skill button acts when pressed down (GeneralSkillButton.OnPress); the panel counts
            // each kill.
            GameObject slot = GameObject.Find("BtnSkillSlot1");
            // The slot's button holds the slot's skill; a cast puts it into the skill's cool-down
            // (Skill_Damage CDTime 3 s), which runs out on the engine's clock.
            GeneralSkillButton button = slot.GetComponent<GeneralSkillButton>();
            slot.SendMessage("OnPress", true);
            slot.SendMessage("OnPress", false);
            FrameLoop.RunFrames(5);
            Assert.True(button.IsCD);
            Assert.Equal(3f, button.GetMAXCDTime());
            Assert.Equal(3, CDTime.CDManager.GetSkillLastTime(Slash).Cdtime);
            FrameLoop.RunFrames(4, 1f);
            Assert.False(button.IsCD);
            Func<bool> firstKill = () => Singleton<UnitySpawnContainer>.Instance.MobComponents.Count < 3;
            for (int i = 0; i < 60 && !firstKill(); i++)
            {
                Press(slot);
            }
            Assert.Equal("1", kills.CountLabels[0].text);
            for (int i = 0; i < 60 && !player.IsFinishedNormal(Quest); i++)
            {
                Press(slot);
            }
            Assert.True(player.IsFinishedNormal(Quest));
            Assert.Equal(0, Singleton<UnitySpawnContainer>.Instance.MobComponents.Count);
            // The story's guided quest moves past it.
            Assert.Equal(0, GameServerStandIn.Town.NextGuideQuestID("hero"));
            // The result screen (UIMissionReward) shows the cleared quest; taking the result
            // (its confirm button, twice: AssignBonus) sends the player back to the town.
            UIMissionReward result = MissionTests.WaitForResult();
            MissionTests.ConfirmResult(result);
            MissionTests.ConfirmResult(result);
            Assert.True(FrameLoop.RunUntil(() => LoginController.Instance.TeleportSceneID == 40000007, 10, 1f));
            Assert.Empty(LoggedExceptions);
            Assert.Empty(MissingAudio);
        }

        /// <summary>
        /// A potion picked up goes into its item slot (the potion's detail sets it there too); in
        /// the quest map the HUD's first item button holds it and a tap (or its key) uses one, its
        /// skill giving back HP.
        /// </summary>
        [Fact]
        public void ThePotionInItsItemSlotIsOnTheHudsItemButtonWhoseTapUsesOne()
        {
            const int Potion = 20000001;
            Server.Menus.GmLevels["drinker"] = 1;
            TownSession.EnterTown("drinker").SendRPCSendGMCommand("additem " + Potion + " 4");
            FrameLoop.RunFrames(15);
            Assert.Equal(Potion, BasePlayerInfoMediator<SkillMediator>.Instance.GetItemBySlot(0));
            // In the town the HUD's item bar holds it too: its key uses one.
            Input.PressKey(KeyCode.LeftBracket);
            Input.ReleaseKey(KeyCode.LeftBracket);
            FrameLoop.RunFrames(15);
            Assert.Equal(3, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(Potion, ItemFilterType.All));
            StepOnQuestGate();
            // Down to 10 of 110 HP, the potion's skill gives back its 50.
            Server.Battle.Instances.Values.Single().Members.Single().HP = 10;
            TownSession.Tap(GameObject.Find("UI Root/ItemUI/BtnItem0"));
            FrameLoop.RunFrames(15);
            Assert.Equal("60/110", UIRootUISkillController.Instance.ActionUI.transform.Find("HPValue").GetComponent<UILabel>().text);
            Assert.Equal(2, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(Potion, ItemFilterType.All));
            Assert.Equal("2", GameObject.Find("UI Root/ItemUI/BtnItem0/Count").GetComponent<UILabel>().text);
            // The left bracket key, held for a frame, uses the first item button's too: one.
            Input.PressKey(KeyCode.LeftBracket);
            FrameLoop.RunFrames(1);
            Input.ReleaseKey(KeyCode.LeftBracket);
            FrameLoop.RunFrames(15);
            Assert.Equal(1, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(Potion, ItemFilterType.All));
        }
    }

    /// <summary>
    /// The rules of a quest instance: which quests start, which casts hit, giving up.
    /// </summary>
    [Collection("Tables")]
    public class BattleRuleTests : TownSession
    {
        private const int Quest = 40101001;

        public BattleRuleTests()
            : base("battle-rule-test", BattleTests.LoadTables)
        {
        }

        private int MobHP()
        {
            int hp = 0;
            foreach (GameServerStandIn.Battle.Instance instance in Server.Battle.Instances.Values)
            {
                instance.Mobs.ForEach(m => hp += m.HP);
            }
            return hp;
        }

        [Fact]
        public void AQuestPlayedAloneGoesToItsMapUnlessItIsAFinishedMainQuest()
        {
            PlayerInfo player = TownSession.EnterTown("solo");
            Server.Battle.Completed["solo"] = new HashSet<int> { Quest };
            BattleTests.Accept(player, Quest, 1, string.Empty);
            Assert.Empty(Server.Battle.Instances);
            Assert.Equal(40000007, LoginController.Instance.TeleportSceneID);

            Server.Battle.Completed.Clear();
            BattleTests.Accept(player, Quest, 1, string.Empty);
            Assert.Equal(40000101, LoginController.Instance.TeleportSceneID);
            Assert.Equal(30000001, Server.Battle.Instances.Values.Single().MissionElementID);
        }

        [Fact]
        public void TheCaptainsStartTakesTheReadyPartyToTheQuestMap()
        {
            PlayerInfo player = TownSession.EnterTown("leader");
            BattleTests.Accept(player, Quest, 0, string.Empty);
            Assert.Empty(Server.Battle.Instances);
            // What the party screen's start confirmation sends (UIMissionPartyRootContriller).
            player.SendRPCSetMatchStartQuest(MatchReadyState.Ready, string.Empty);
            FrameLoop.RunFrames(15);
            Assert.Equal(40000101, LoginController.Instance.TeleportSceneID);
            Assert.Equal(Server.Battle.MatchOf(Server.Battle.Instances.Keys.Single()).Members,
                Server.Battle.Instances.Values.Single().Members.Select(m => m.Client));
        }

        [Fact]
        public void TheQuestFailsWhenItsTimeRunsOut()
        {
            PlayerInfo player = TownSession.EnterTown("late");
            BattleTests.Accept(player, Quest, 1, string.Empty);
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.BattleMap
                && SceneManager.State == SceneControllerState.InGame, 900));
            // The time counts from the quest's start, once its opening drama is over.
            FrameLoop.RunFrames(SceneMain.Data[Quest].RankB, 1f);
            Assert.Equal(0, Server.Battle.Instances.Values.Single().Warnings);
            MissionTests.SkipOpeningDrama();
            // The time allowed (the start message's TotalSecond) less a few seconds: warned at
            // 30 and 10 seconds left, still playing.
            FrameLoop.RunFrames(SceneMain.Data[Quest].RankB - 5, 1f);
            Assert.Equal(2, Server.Battle.Instances.Values.Single().Warnings);
            // The last seconds count down, one number shown at a time.
            MissionCountDownSecondController countDown = Object.FindObjectOfType<MissionCountDownSecondController>();
            Assert.StartsWith("Num", Assert.Single(countDown.GetComponentsInChildren<UILabel>()).name);
            FrameLoop.RunFrames(10, 1f);
            Assert.Empty(Server.Battle.Instances);
            Assert.False(player.IsFinishedNormal(Quest));
            Assert.Equal(40000007, LoginController.Instance.TeleportSceneID);
        }

        [Fact]
        public void SlashPutsItsBuffOnThePlayerWhichShowsAndEnds()
        {
            BattleMapTests.EnterBattleMap("buffed");
            PlayerInfo player = Services.View.MainPlayer;
            Transform body = MainPlayerInfoComponent.Current.transform;
            Func<int> effects = () => body.GetComponentsInChildren<Transform>().Count(t => t.name == "Effect");
            int before = effects();
            GameObject.Find("BtnSkillSlot1").SendMessage("OnPress", true);
            FrameLoop.RunFrames(5);
            // Slash's buff (Buff_Main 10300001) is on the player's actor, its effect on its body.
            Assert.Equal(new[] { 10300001 }, player.BuffContainer.Keys);
            Assert.Equal(before + 1, effects());
            // Its time (TotalTime 10 s) over, it ends and its effect goes.
            FrameLoop.RunFrames(12, 1f);
            Assert.Empty(player.BuffContainer);
            Assert.Equal(before, effects());
        }

        [Fact]
        public void TheAttackButtonHitsAMobEachHitFillsTheSaviorGaugeWhoseButtonThenAnswers()
        {
            BattleMapTests.EnterBattleMap("fighter");
            Transform hud = UIRootUISkillController.Instance.ActionUI.transform;
            int full = MobHP();
            Click(hud.Find("BtnAttack"));
            Assert.Equal(full - GameServerStandIn.Tutorial.AttackDamage, MobHP());
            // Five hits on the quest's mob (HitSVEnergy 20) fill the gauge (SaviorEnergy 100); the
            // savior button, tapped, plays its click effect and drains its sprite.
            for (int i = 0; i < 4; i++)
            {
                Click(hud.Find("BtnAttack"));
            }
            Transform savior = hud.Find("BtnSaviorOn");
            Click(savior);
            Assert.True(savior.Find("ClickEffect").gameObject.activeSelf);
            FrameLoop.RunFrames(2, 1f);
            Assert.True(savior.Find("Button").GetComponent<UISprite>().fillAmount < 1f);
        }

        [Fact]
        public void OnlyASlottedSkillOffItsCoolDownHitsAndGivingUpFailsAnUnclearedQuest()
        {
            BattleMapTests.EnterBattleMap("caster");
            PlayerInfo player = Services.View.MainPlayer;
            int full = MobHP();
            player.SendRPCCastSkill(10000201, 0);
            FrameLoop.RunFrames(5);
            Assert.Equal(full, MobHP());

            player.SendRPCCastSkill(BattleMapTests.Slash, 0);
            FrameLoop.RunFrames(5);
            int hit = MobHP();
            Assert.True(hit < full);
            player.SendRPCCastSkill(BattleMapTests.Slash, 0);
            FrameLoop.RunFrames(5);
            Assert.Equal(hit, MobHP());
            FrameLoop.RunFrames(3, 1f);
            player.SendRPCCastSkill(BattleMapTests.Slash, 0);
            FrameLoop.RunFrames(5);
            Assert.True(MobHP() < hit);

            // A result is taken only after the quest is cleared.
            player.SendRPCQuest(new long[] { (long)MissionStateIndex.AssignBonus }, "{}");
            FrameLoop.RunFrames(5);
            Assert.Single(Server.Battle.Instances);

            // The quest panel's give-up button asks first; yes gives the quest up.
            TownSession.Tap(GameObject.Find("QuestGiveUpButton"));
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/DoubleButtonInfo(Clone)") != null, 300));
            TownSession.Press(GameObject.Find("UI Root/DoubleButtonInfo(Clone)").transform, "OKButton");
            FrameLoop.RunFrames(5);
            Assert.Empty(Server.Battle.Instances);
            Assert.False(player.IsFinishedNormal(Quest));
            Assert.Equal(40000007, LoginController.Instance.TeleportSceneID);
        }

        [Fact]
        public void TheHPBarsOfMobsKilledInAQuestMapPlayedAgainGo()
        {
            BattleMapTests.EnterBattleMap("again");
            GameObject slot = GameObject.Find("BtnSkillSlot1");
            KillMobsDownTo(slot, 2);
            // A mob of the second play gets the bar the killed mob gave back to the pool; it goes
            // back again when that mob is killed.
            GiveUpAndPlayAgain();
            Assert.Equal(3, Object.FindObjectsOfType<OBDATEC.UITargetHPBar>().Length);
            KillMobsDownTo(GameObject.Find("BtnSkillSlot1"), 0);
            Assert.Empty(Object.FindObjectsOfType<OBDATEC.UITargetHPBar>());
        }

        [Fact]
        public void AHitShowsItsDamageAsFloatingTextInTheQuestMapPlayedAgainToo()
        {
            BattleMapTests.EnterBattleMap("struck");
            HitShowsItsDamage();
            // The label's tweens end and it goes back to its pool, which outlives the map.
            FrameLoop.RunFrames(6, 1f);
            GiveUpAndPlayAgain();
            HitShowsItsDamage();
            FrameLoop.RunFrames(2);
            Assert.Empty(LoggedExceptions);
        }

        /// <summary>
        /// A tap on the skill slot hits a mob; its HP lost shows over it in the floating label's digits.
        /// </summary>
        private void HitShowsItsDamage()
        {
            int before = MobHP();
            GameObject.Find("BtnSkillSlot1").SendMessage("OnPress", true);
            FrameLoop.RunFrames(5);
            UILabel[] digits = Assert.Single(Object.FindObjectsOfType<OBDATEC.UIFloatingTweenVersion>()).DigitLabel;
            Assert.Equal((before - MobHP()).ToString(), string.Concat(digits.Select(l => l.text)));
        }

        /// <summary>
        /// The quest panel's give-up button, yes, back in the town, then the quest gate again.
        /// </summary>
        private static void GiveUpAndPlayAgain()
        {
            TownSession.Tap(GameObject.Find("QuestGiveUpButton"));
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/DoubleButtonInfo(Clone)") != null, 300));
            TownSession.Press(GameObject.Find("UI Root/DoubleButtonInfo(Clone)").transform, "OKButton");
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.Town
                && SceneManager.State == SceneControllerState.InGame, 900));
            FrameLoop.RunFrames(15);
            BattleMapTests.StepOnQuestGate();
        }

        private static void KillMobsDownTo(GameObject slot, int left)
        {
            for (int i = 0; i < 60 && Singleton<UnitySpawnContainer>.Instance.MobComponents.Count > left; i++)
            {
                slot.SendMessage("OnPress", true);
                slot.SendMessage("OnPress", false);
                FrameLoop.RunFrames(4, 1f);
            }
            Assert.Equal(left, Singleton<UnitySpawnContainer>.Instance.MobComponents.Count);
        }
    }

    /// <summary>
    /// Death in a quest map: the death menu, a revival with the revival item, and giving up once
    /// no revival is left.
    /// </summary>
    [Collection("Tables")]
    public class BattleDeathTests : TownSession
    {
        private const int Revival = 20000001;

        public BattleDeathTests()
            : base("battle-death-test", BattleTests.LoadTables)
        {
        }

        /// <summary>
        /// The player, down to 1 HP, hits a mob that strikes back.
        /// </summary>
        private void Fall(GameObject slot)
        {
            Server.Battle.Instances.Values.Single().Members.Single().HP = 1;
            FrameLoop.RunFrames(4, 1f);
            slot.SendMessage("OnPress", true);
            FrameLoop.RunFrames(10);
        }

        private static void Click(string button)
        {
            TownSession.Tap(GameObject.Find(button));
            FrameLoop.RunFrames(10);
        }

        [Fact]
        public void ADeadPlayerRevivesWithTheRevivalItemThenCanOnlyGiveUp()
        {
            BattleMapTests.EnterBattleMap("fallen");
            PlayerInfo player = Services.View.MainPlayer;
            Assert.True(Server.Items.AddItem(Server.FindClient(Server.FindAccount("fallen").PlayingRole), Revival, 1));
            GameObject slot = GameObject.Find("BtnSkillSlot1");
            Fall(slot);
            Assert.False(MainPlayerInfoComponent.Current.IsAlive());
            Assert.True(UIObjDie.Instance.gameObject.activeSelf);
            Assert.Equal(1, player.RebornLimit);

            // The death menu's revive button, then yes on its confirm page.
            Click("ButtonConfirm");
            Click("ButtonYes");
            Assert.True(MainPlayerInfoComponent.Current.IsAlive());
            Assert.Equal(0, player.RebornLimit);
            Assert.Equal(0, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(Revival, ItemFilterType.All));

            // No revival left: the revive button does nothing; giving up ends the quest.
            Fall(slot);
            Assert.False(MainPlayerInfoComponent.Current.IsAlive());
            Click("ButtonConfirm");
            Assert.Null(GameObject.Find("ButtonYes"));
            Click("ButtonGiveUp");
            Click("ButtonYes");
            Assert.Empty(Server.Battle.Instances);
            Assert.Equal(40000007, LoginController.Instance.TeleportSceneID);
        }
    }

    /// <summary>
    /// The match text the party screens decode.
    /// </summary>
    public class MatchDataTests
    {
        [Fact]
        public void EmptyMatchLeavesTheQuestAndGuidTheScreenHolds()
        {
            // UIMissionPartyRootContriller.TurnOn keeps _curQuestID at -1 unless the text names a quest.
            int quest = -1;
            Guid guid = Guid.Empty;
            global::Protocol.MatchData match = global::Protocol.MatchData.Decode(string.Empty, ref quest, ref guid);
            Assert.Equal(-1, quest);
            Assert.Empty(match.MemberList);
            Assert.Null(match.CaptainData);
        }
    }
}
