using System;
using System.Collections.Generic;
using System.IO;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using Player;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;
using Zenlebex.WB;

namespace Game.Tests
{
    [Collection("Tables")]
    public class DailyTests
    {
        private static void BootToLogin()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", Path.Combine(Path.GetTempPath(), "daily-test-" + Guid.NewGuid().ToString("N")));
            FrameLoop.Reset();
            GameScenes.Register();
            FrameLoop.LoadFirstScene();
            Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == GameScenes.Login, 900));
            FrameLoop.RunFrames(30);
            // The data tables, loaded as DataUtility loads them for the game.
            DataUtility.ForceInit(global::Common.ResourceModeType.Resource);
            BaseData.RegisterLoader(new ClientFileLoaderFromResource());
            DataUtility.LoadAllAttributes(global::Common.ResourceModeType.Resource);
        }

        [Fact]
        public void EventsCalendarShowsWhatTheTableOpensAtServerTime()
        {
            BootToLogin();
            CalendarComponent calendar = CalendarComponent.Instance;
            CalendarType[] weekday = new[] { CalendarType.WeekdayActivity };

            // Calendar row 2 opens mission 40101001 every Monday for a day.
            calendar.ServerDateTime = new DateTime(2026, 12, 14, 12, 0, 0);
            Assert.True(calendar.IsActivityRunning(weekday, 40101001));
            Assert.Equal(new List<int> { 40101001 }, calendar.GetActivityValueOneList((int)CalendarType.WeekdayActivity));
            Assert.InRange(calendar.ActivityRunningLeftTime(weekday, 40101001), 12 * 3600 - 5, 12 * 3600);
            Assert.Equal(0, calendar.ActivityRunningWillStartTime(weekday, 40101001));

            calendar.ServerDateTime = new DateTime(2026, 12, 15, 12, 0, 0);
            Assert.False(calendar.IsActivityRunning(weekday, 40101001));
            Assert.InRange(calendar.ActivityRunningWillStartTime(weekday, 40101001), 5 * 86400 + 12 * 3600 - 5, 5 * 86400 + 12 * 3600);
            Assert.True(calendar.ActivityRunningLeftTimeRange(weekday, 40101001, 6 * 86400));
            Assert.False(calendar.ActivityRunningLeftTimeRange(weekday, 40101001, 86400));
            OBDATEC.Common.Calendar.CalendarChecker.CalandarDateForClient next = calendar.GetCalanderDataForClient(weekday, 40101001);
            Assert.Equal(2, next.CalanderID);
            Assert.Equal(new DateTime(2026, 12, 21), next.NextStartTime);
        }

        [Fact]
        public void NoRunIsGivenThatWouldEndAfterTheTerminateDate()
        {
            BootToLogin();
            CalendarComponent calendar = CalendarComponent.Instance;
            CalendarType[] expUp = new[] { CalendarType.ExpUp };

            // The daily 20:00-22:00 run of row 1 on its last day still counts ...
            calendar.ServerDateTime = new DateTime(2026, 12, 31, 21, 0, 0);
            Assert.True(calendar.IsActivityRunning(expUp, 0));
            // ... but nothing is left once the table's period is over.
            calendar.ServerDateTime = new DateTime(2027, 1, 1, 21, 0, 0);
            Assert.False(calendar.IsActivityRunning(expUp, 0));
            Assert.Equal(0, calendar.ActivityRunningWillStartTime(expUp, 0));
            Assert.True(calendar.GetCalanderDataForClient(expUp, 0).IsEmpty());
        }

        [Fact]
        public void DebugWindowSendsCommandsAndKeepsClientLinesLocal()
        {
            FrameLoop.Reset();
            GameScenes.Register();
            DebugCMDWindow cmd = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("ResourcesAB/CommonUI/DebugCMDWindow")).GetComponent<DebugCMDWindow>();
            FrameLoop.RunFrames(1);
            List<string> sent = new List<string>();
            cmd.AddSendMessageEvent(sent.Add);
            UIInput input = cmd.GetComponentInChildren<UIInput>();
            TownSession.Tap(input);

            foreach (string line in new[] { "additem 20000001 2", "Client Constant", string.Empty })
            {
                input.value = line;
                Input.PressKey(KeyCode.Return);
                Input.ReleaseKey(KeyCode.Return);
                FrameLoop.RunFrames(1);
            }

            Assert.Equal(new[] { "additem 20000001 2" }, sent.ToArray());
            Assert.Equal(string.Empty, input.value);
        }

        [Fact]
        public void BuildTogglesHideTheirObjectsByTheConfigFlags()
        {
            // Resources/Config.xml: a debug build that is not a trial build. Each toggle is set
            // up on an inactive object and checks the flags when the object is shown.
            GameObject debugHidden = new GameObject("DebugHidden");
            debugHidden.AddComponent<DebugVersionToggle>();
            GameObject debugOnly = new GameObject("DebugOnly");
            debugOnly.SetActive(false);
            debugOnly.AddComponent<DebugVersionToggle>().DebugOnly = true;
            debugOnly.SetActive(true);
            GameObject trialButton = new GameObject("TrialOnlyButton");
            trialButton.SetActive(false);
            UIButton button = trialButton.AddComponent<UIButton>();
            TrialVersionToggle trial = trialButton.AddComponent<TrialVersionToggle>();
            trial.IsButton = true;
            trial.TrialOnly = true;
            trialButton.SetActive(true);

            Assert.False(debugHidden.activeSelf);
            Assert.True(debugOnly.activeSelf);
            Assert.False(button.isEnabled);
            Assert.True(trialButton.activeSelf);
        }
    }

    /// <summary>
    /// The daily quests from the town: progress the server counts reaches the player's quest data,
    /// and a finished task's reward is claimed as the quest page's cell claims it.
    /// </summary>
    [Collection("Tables")]
    public class DailyQuestTests : TownSession
    {
        public DailyQuestTests()
            : base("daily-quest-test")
        {
        }

        [Fact]
        public void AFinishedDailyTaskGivesItsRewardOnce()
        {
            Server.Menus.GmLevels["daily"] = 1;
            PlayerInfo player = TownSession.EnterTown("daily");
            // The data tables as the game loads them.
            BaseData.RegisterLoader(new ClientFileLoaderFromResource());
            DataUtility.LoadAllAttributes(global::Common.ResourceModeType.Resource);
            KatuyakuDataAdapter quests = KatuyakuDataAdapter.Instance;
            // The adapter is the client's for the whole run: forget the tasks of roles entered before.
            quests.RewardState.Clear();
            List<int> claimed = new List<int>();
            List<int> refused = new List<int>();
            quests.OnRewardSucceed = claimed.Add;
            quests.OnRewardFailed = refused.Add;

            // Task 1 (target type 1) needs 3; a claim before that is refused.
            player.SendRPCSendGMCommand("dailyquest 1 2");
            FrameLoop.RunFrames(15);
            Assert.Equal(2, quests.RewardState[1].FinishedTimes);
            player.SendRPCTryGetReward(1, DailyQuestData.DailyQuestType.Exploration);
            FrameLoop.RunFrames(15);
            Assert.Equal(new[] { 1 }, refused.ToArray());

            player.SendRPCSendGMCommand("dailyquest 1 1");
            FrameLoop.RunFrames(15);
            Assert.True(quests.ShowInform);
            player.SendRPCTryGetReward(1, DailyQuestData.DailyQuestType.Exploration);
            FrameLoop.RunFrames(15);
            Assert.Equal(new[] { 1 }, claimed.ToArray());
            Assert.True(quests.RewardState[1].IsClaimReward);

            // A second claim of the same task is refused.
            player.SendRPCTryGetReward(1, DailyQuestData.DailyQuestType.Exploration);
            FrameLoop.RunFrames(15);
            Assert.Equal(new[] { 1, 1 }, refused.ToArray());
        }
    }
    /// <summary>
    /// The mail page from the town's top bar: the box is listed, one mail's item is taken
    /// from its row, the rest with the take-all button.
    /// </summary>
    [Collection("Tables")]
    public class MailTests : TownSession
    {
        public MailTests()
            : base("mail-test")
        {
        }

        [Fact]
        public void TheMailBoxIsListedAndItsContentsTaken()
        {
            Server.Menus.GmLevels["mailer"] = 1;
            PlayerInfo player = TownSession.EnterTown("mailer", 1);
            SpendEntryMoney("mailer");
            GameTables.Reload();
            // What the game's rewards would post.
            player.SendRPCSendGMCommand("mail 20000001 2");
            player.SendRPCSendGMCommand("mail Money 300");
            FrameLoop.RunFrames(15);
            Assert.Equal(2, player.MailPersonalCount);

            TownSession.Press(UIRootTopInfomation.Instance, "BtnMail");
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/MailPage(Clone)") != null, 300));
            FrameLoop.RunFrames(30);
            MailPageController page = MailPageController.Instance;
            InfiniteListPopulator list = page.GetComponentInChildren<InfiniteListPopulator>();
            List<UIMailBehavior> rows = list.ItemBehaviorPool.FindAll(c => c.gameObject.activeSelf).ConvertAll(c => (UIMailBehavior)c);
            Assert.Equal(2, rows.Count);

            TownSession.Press(rows[0], "GetItemButton");
            FrameLoop.RunFrames(30);
            Assert.Equal(2, ContainerMediator.Instance.GetContainer<BackpackContainer>("BackPack").GetItem(0).GetItemNum());
            Assert.Equal(1, player.MailPersonalCount);
            Assert.Equal(1, list.ItemBehaviorPool.FindAll(c => c.gameObject.activeSelf).Count);

            TownSession.Press(page, "GetItemsButton");
            FrameLoop.RunFrames(15);
            TownSession.Press(GameObject.Find("UI Root/DoubleButtonInfo(Clone)").transform, "OKButton");
            FrameLoop.RunFrames(30);
            Assert.Equal(300, MainUIMediator.Instance.Money);
            Assert.Equal(0, player.MailPersonalCount);

            // An empty box has nothing to take.
            TownSession.Press(page, "GetItemsButton");
            FrameLoop.RunFrames(15);
            Assert.Equal("The mail box is empty.", UIWarningInfo.Instance.DialogueLabel.text);
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");
            TownSession.Press(page, "CloseButton");
            FrameLoop.RunFrames(15);
            Assert.False(page.gameObject.activeSelf);
        }

        [Fact]
        public void AMailWhoseItemDoesNotFitStaysInTheBox()
        {
            Server.Menus.GmLevels["hoarder"] = 1;
            PlayerInfo player = TownSession.EnterTown("hoarder", 1);
            GameTables.Reload();
            // A full backpack: one equip a slot.
            player.SendRPCSendGMCommand("additem 20010001 " + GameServerStandIn.Inventory.BaggageNum);
            player.SendRPCSendGMCommand("mail 20000001 1");
            FrameLoop.RunFrames(15);

            TownSession.Press(UIRootTopInfomation.Instance, "BtnMail");
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/MailPage(Clone)") != null, 300));
            FrameLoop.RunFrames(30);
            UIMailBehavior row = (UIMailBehavior)MailPageController.Instance.GetComponentInChildren<InfiniteListPopulator>().ItemBehaviorPool.Find(c => c.gameObject.activeSelf);
            TownSession.Press(row, "GetItemButton");
            FrameLoop.RunFrames(30);

            Assert.Equal("The backpack is full.", UIWarningInfo.Instance.DialogueLabel.text);
            Assert.Equal(1, player.MailPersonalCount);
        }
    }
    /// <summary>
    /// The daily quest page from the town HUD's launch button: a finished task's cell
    /// offers its reward and claims it.
    /// </summary>
    [Collection("Tables")]
    public class DailyQuestPageTests : TownSession
    {
        public DailyQuestPageTests()
            : base("daily-page-test")
        {
        }

        [Fact]
        public void AFinishedTaskIsClaimedFromItsCell()
        {
            Server.Menus.GmLevels["diligent"] = 1;
            PlayerInfo player = TownSession.EnterTown("diligent", 1);
            GameTables.Reload();
            List<string> exceptions = new List<string>();
            Action<string, LogType> listener = (text, type) => { if (type == LogType.Exception) { exceptions.Add(text); } };
            Debug.LogWritten += listener;

            // The page is open (the tap and the frame it loads in) while the task gets done.
            KatuyakuUILaunchButton button = GameObject.Find("UI Root/TopInfomation/KatuyakuButton").GetComponent<KatuyakuUILaunchButton>();
            TownSession.Tap(button);
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/KatuyakuUI(Clone)") != null, 300));
            FrameLoop.RunFrames(15);
            KatuyakuUIMain page = GameObject.Find("UI Root/KatuyakuUI(Clone)").GetComponent<KatuyakuUIMain>();
            // Task 1 done its 3 times (what counts in play, through the debug window).
            player.SendRPCSendGMCommand("dailyquest 1 3");
            FrameLoop.RunFrames(15);
            Debug.LogWritten -= listener;
            Assert.Empty(exceptions);
            Assert.Same(page, KatuyakuUIMain.Instance);
            KatuyakuUITypeCell cell = page.KatuyakuPage.TypeCellGrid.GetComponentInChildren<KatuyakuUITypeCell>();
            Assert.Equal(1, cell.TaskID);
            Assert.True(cell.IsComplete);
            Assert.Equal("Potion", cell.CellItem.Name.text);
            Assert.Equal(Localization.Get("680"), cell.ActiveButtonLabel.text);

            Click(cell.ActiveButton);
            Assert.Equal(Localization.Get("806"), cell.ActiveButtonLabel.text);
            Assert.True(cell.FinishedMask.activeSelf);
            Assert.Equal(20000001, ContainerMediator.Instance.GetContainer<BackpackContainer>("BackPack").GetItem(0).ItemID);
            Assert.False(button.IncomingNotice.activeSelf);
            TownSession.Press(page.KatuyakuPage, "CloseButton");
            FrameLoop.RunFrames(5);
            Assert.Null(GameObject.Find("UI Root/KatuyakuUI(Clone)"));
        }
    }
    /// <summary>
    /// The login bonus: the town's version check after entering brings the server's clock
    /// (for the events calendar) and the day's reward from the table once a day, and the board
    /// shows the days' rewards.
    /// </summary>
    [Collection("Tables")]
    public class LoginBonusTests : TownSession
    {
        public LoginBonusTests()
            : base("login-bonus-test")
        {
        }

        [Fact]
        public void TheFirstEntryOfTheDayGivesAndShowsItsRewardOnce()
        {
            TownSession.LogIn("regular", "pw");
            TownSession.EnterWithRole("regular", 1);
            // The town's post-load sequence (UIRootUtility) asks the version check and then opens
            // the day's board.
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/LoginBonusUI(Clone)") != null, 3000));
            FrameLoop.RunFrames(15);
            // The events calendar now goes by the server's clock.
            Assert.InRange(CalendarComponent.Instance.ServerDateTimeDiff.TotalSeconds, -5, 5);
            Assert.True(MainUIMediator.Instance.IsFirstTimeLogin);
            Assert.Equal(100, MainUIMediator.Instance.Money);
            LoginBounsPanel board = GameObject.Find("UI Root/LoginBonusUI(Clone)").GetComponentInChildren<LoginBounsPanel>();
            Assert.Equal(2, board.GetItemID);
            Assert.Equal(100, board.GetItemCount);
            Assert.Equal("2", board.LoginBounsCells[1].transform.Find("Label").GetComponent<UILabel>().text);
            TownSession.LoadTownMap();

            // A second entry the same day gives nothing; the HUD shows the purse the server keeps.
            TownSession.ReturnToRoleScreen();
            TownSession.EnterWithRole("regular", 1);
            TownSession.LoadTownMap();
            Assert.False(MainUIMediator.Instance.IsFirstTimeLogin);
            Assert.Equal(100, MainUIMediator.Instance.Money);
            Assert.Equal("100", GameObject.Find("UI Root/TopInfomation/CPLabel").GetComponent<UILabel>().text);
        }

        [Fact]
        public void TappingTheBoardTwiceAsItsDialogueShowsStampsTheDayOnce()
        {
            TownSession.LogIn("quick", "pw");
            TownSession.EnterWithRole("quick", 1);
            GameObject board = null;
            Assert.True(FrameLoop.RunUntil(() => (board = GameObject.Find("UI Root/LoginBonusUI(Clone)")) != null
                && board.transform.Find("Dialogue").gameObject.activeSelf, 3000));
            TownSession.Tap(board.transform.Find("ClickArea"));
            FrameLoop.RunFrames(1);
            TownSession.Tap(board.transform.Find("ClickArea"));
            FrameLoop.RunFrames(30);
            Assert.Single(System.Array.FindAll(board.GetComponentsInChildren<Transform>(true), t => t.name.StartsWith("AnimationUI_LoginStamp")));
            TownSession.LoadTownMap();
        }
    }
    /// <summary>
    /// The part-time job from the town's task NPC: its menu's job option, the job picked and
    /// confirmed, the AP the server spends, the game played to its end (its animations' events
    /// sent as the engine sends them; the game's own robot presses), and the pay the server
    /// answers on the result panel.
    /// </summary>
    [Collection("Tables")]
    public class BaitoTests : TownSession
    {
        public BaitoTests()
            : base("baito-test")
        {
        }

        /// <summary>
        /// Walks up to the town's task NPC (its sensor told, as the engine tells it, that the player
        /// is there), taps the HUD's interact button and picks the menu's first option.
        /// </summary>
        internal static T OpenNpcOption<T>(int option) where T : Component
        {
            TownMainPage.WalkToNpc("NPC_50000001");
            TownSession.Tap(UIRootUISkillController.Instance.ActionUI.transform.Find("BtnInteractive"));
            Assert.True(FrameLoop.RunUntil(() => UIAllTaskMenuController.IsOpen && !UIAllTaskMenuController.IsInitSelf
                && UIAllTaskMenuController.Instance.MenuButton[option].activeInHierarchy, 600));
            TownSession.Tap(UIAllTaskMenuController.Instance.MenuButton[option]);
            Assert.True(FrameLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null, 300));
            FrameLoop.RunFrames(5);
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        private static BaitoUIMain StartJob()
        {
            BaitoUIMenu menu = OpenNpcOption<BaitoUIMenu>(0);
            BaitoTaskButton job = menu.TaskButton[GameServerStandIn.Baito.JobID];
            Assert.Equal("5", job.APExpend.text);
            TownSession.Tap(job);
            Assert.True(menu.MenuConfirmButton.gameObject.activeSelf);
            TownSession.Tap(menu.MenuConfirmButton);
            // The game replaces the menu and asks the server to start the job.
            Assert.True(FrameLoop.RunUntil(() => BaitoUIMenu.Instance == null, 300));
            FrameLoop.RunFrames(15);
            return BaitoUIMain.Instance;
        }

        /// <summary>
        /// The opening animation's events; it shows the countdown, whose numbers' events count
        /// down and start the game.
        /// </summary>
        private static void CountDown(BaitoUIMain game)
        {
            game.SendMessage("OpeningAnimeStart");
            game.SendMessage("CountDownStart");
            GameObject countDown = game.transform.Find("CountDown").gameObject;
            countDown.SetActive(true);
            for (int i = 0; i < 3; i++)
            {
                countDown.SendMessage("PlayCountDown");
            }
            Assert.True(game.enabled);
        }

        /// <summary>A tapped job's row shows its details (AP, time, summary); a second tap hides them.</summary>
        [Fact]
        public void AJobsDetailsOpenAndCloseByTaps()
        {
            TownSession.EnterTown("looker", 1);
            BaitoUIMenu menu = OpenNpcOption<BaitoUIMenu>(0);
            BaitoTaskButton job = menu.TaskButton[GameServerStandIn.Baito.JobID];
            Assert.False(job.ButtonInfo.activeInHierarchy);
            TownSession.Tap(job);
            Assert.True(job.ButtonInfo.activeInHierarchy);
            Assert.Equal(new[] { "5", "60s", "Help out at the shop. Each item done quickly adds to your pay." },
                new[] { job.APExpend.text, job.ExpendTime.text, job.GameExplain.text });
            TownSession.Tap(job);
            Assert.False(job.ButtonInfo.activeInHierarchy);
            Assert.False(menu.MenuConfirmButton.gameObject.activeSelf);
        }

        [Fact]
        public void AJobFromTheTaskNpcIsPlayedAndPaid()
        {
            PlayerInfo player = TownSession.EnterTown("worker", 1);
            SpendEntryMoney("worker");
            GameTables.Reload();
            BaitoUIMain game = StartJob();
            Assert.True(game.gameObject.activeSelf);
            Assert.Equal("105/110", GameObject.Find("UI Root/TopInfomation/APLabel").GetComponent<UILabel>().text);

            CountDown(game);
            Assert.True(FrameLoop.RunUntil(() => game.BaitoFinishGroup.activeSelf, 1000, 0.1f));
            // The finish animation's event sends the result.
            game.SendMessage("TryToSendBaitoResult");
            Assert.True(FrameLoop.RunUntil(() => game.BaitoResult.activeSelf, 300));

            int items = int.Parse(game.ItemText.text);
            int combo = int.Parse(game.ComboText.text);
            Assert.Equal(game.MeatLabel.text, game.ItemText.text);
            Assert.True(items > 0);
            Assert.Equal("x2", game.ComboMultiplierText.text);
            Assert.Equal((items * 10 + combo * 2).ToString(), game.CoinText.text);
            Assert.Equal(items * 10 + combo * 2, MainUIMediator.Instance.Money);

            TownSession.Press(game.BaitoResult.transform, "QuitButton");
            FrameLoop.RunFrames(5);
            Assert.Null(BaitoUIMain.Instance);
        }

        [Fact]
        public void TheAPTheHudRecoversIsTheAPTheServerHas()
        {
            Server.Menus.GmLevels["rested"] = 1;
            PlayerInfo player = TownSession.EnterTown("rested", 1);
            GameTables.Reload();
            // Ten minutes at full AP give nothing back: the first job spends from 110.
            MainUIMediator.Instance.APNoticeTime = MainUIMediator.Instance.APNoticeTime.AddMinutes(-10);
            MainUIMediator.Instance.APRecoverTime = MainUIMediator.Instance.APRecoverTime.AddMinutes(-10);
            BaitoUIMain game = StartJob();
            Assert.Equal("105/110", GameObject.Find("UI Root/TopInfomation/APLabel").GetComponent<UILabel>().text);

            // The game's pause button: its dialog's Cancel plays on, its OK ends the job; the
            // finish animation's event sends the result, whose quit button leaves.
            CountDown(game);
            TownSession.Press(game.UITopGroup.transform, "PauseButton");
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/DoubleButtonInfo(Clone)") != null, 300));
            Transform dialog = GameObject.Find("UI Root/DoubleButtonInfo(Clone)").transform;
            Assert.False(game.enabled);
            TownSession.Press(dialog, "CancelButton");
            Assert.True(game.enabled);
            TownSession.Press(game.UITopGroup.transform, "PauseButton");
            TownSession.Press(dialog, "OKButton");
            Assert.True(game.BaitoFinishGroup.activeSelf);
            game.SendMessage("TryToSendBaitoResult");
            Assert.True(FrameLoop.RunUntil(() => game.BaitoResult.activeSelf, 300));
            TownSession.Press(game.BaitoResult.transform, "QuitButton");
            FrameLoop.RunFrames(5);
            Assert.Null(BaitoUIMain.Instance);

            // Missions spend all but four ("ap 4"): entered again, the HUD shows the server's four,
            // the next point five minutes off.
            player.SendRPCSendGMCommand("ap 4");
            FrameLoop.RunFrames(15);
            TownSession.ReturnToRoleScreen();
            TownSession.EnterWithRole("rested", 1);
            player = TownSession.LoadTownMap();
            UILabel ap = GameObject.Find("UI Root/TopInfomation/APLabel").GetComponent<UILabel>();
            Assert.Equal("4/110", ap.text);
            Assert.Matches("^0[45]:[0-5][0-9]$", GameObject.Find("UI Root/TopInfomation/APTime").GetComponent<UILabel>().text);

            // Ten minutes pass: the server lets them pass ("appass"), the HUD's AP clock goes back
            // as far. Both give back two points (Aprecover 300), and the next job spends from 6.
            player.SendRPCSendGMCommand("appass 10");
            MainUIMediator.Instance.APNoticeTime = MainUIMediator.Instance.APNoticeTime.AddMinutes(-10);
            MainUIMediator.Instance.APRecoverTime = MainUIMediator.Instance.APRecoverTime.AddMinutes(-10);
            FrameLoop.RunFrames(15);
            Assert.Equal("6/110", ap.text);
            StartJob();
            Assert.Equal("1/110", ap.text);
        }

        [Fact]
        public void AJobIsRefusedWithoutTheAPAndAResultPaysOnlyOnceAJobStarted()
        {
            Server.Menus.GmLevels["tired"] = 1;
            PlayerInfo player = TownSession.EnterTown("tired", 1);
            SpendEntryMoney("tired");
            GameTables.Reload();
            player.SendRPCSendGMCommand("ap 3");
            FrameLoop.RunFrames(15);
            StartJob();
            Assert.Null(BaitoUIMain.Instance);
            Assert.Equal("3/110", GameObject.Find("UI Root/TopInfomation/APLabel").GetComponent<UILabel>().text);

            // A result sent with no job started earns nothing.
            player.SendRPCBaitoResult(20, 10);
            FrameLoop.RunFrames(15);
            Assert.Equal(0, Server.Shops.PurseOf(Server.FindAccount("tired").PlayingRole)[OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType.GameCoin]);
        }
    }
    /// <summary>
    /// The learning screen from the town's task NPC: a course picked and started, the item
    /// it takes, its time and gains; the masteries (the assigning view): a family's next level
    /// confirmed, the level-up shown, the server taking it up from the experience pools, and the
    /// list showing the new level.
    /// </summary>
    [Collection("Tables")]
    public class LearningTests : TownSession
    {
        private const int Family = 10601000;
        private const int BattleCategory = 10500000;

        public LearningTests()
            : base("learning-test")
        {
        }

        private static GameObject Cell(UILearningAssigning assigning)
        {
            return assigning.View.Table.transform.Find(Family.ToString()).gameObject;
        }

        [Fact]
        public void AMasteryIsTakenUpFromTheTaskNpc()
        {
            Server.Menus.GmLevels["learner"] = 1;
            PlayerInfo player = TownSession.EnterTown("learner", 1);
            GameTables.Reload();
            // What courses would have given.
            player.SendRPCSendGMCommand("learnexp BattleExp 15");
            FrameLoop.RunFrames(15);

            BaitoTests.OpenNpcOption<UILearningController>(1);
            UILearningAssigning assigning = UnityEngine.Object.FindObjectOfType<UILearningAssigning>();
            Assert.False(assigning.AssigningObject.activeInHierarchy);
            Assert.Equal("LV 0", Cell(assigning).transform.Find("LV").GetComponent<UILabel>().text);
            Assert.Equal("15", assigning.ProfExpValue.text);
            Assert.Equal("LV 1", assigning.Infos[(int)UILearningAssigning.InfoIndex.Next].LV.text);

            // The cell, the next level's button, the confirm window's OK.
            TownSession.Tap(Cell(assigning));
            TownSession.Press(assigning, "NextButton");
            Assert.True(assigning.CheckWindow.activeSelf);
            TownSession.Press(assigning.CheckWindow.transform, "OK");
            Assert.False(assigning.CheckWindow.activeSelf);
            // The level-up shows for LevelUpLiveSecond before the screen asks the server.
            Assert.True(FrameLoop.RunUntil(() => player.GetCurPropVal("Class_" + Family) == Family, 600));
            FrameLoop.RunFrames(15);

            Assert.Equal("LV 1", Cell(assigning).transform.Find("LV").GetComponent<UILabel>().text);
            Assert.Equal("5", assigning.ProfExpValue.text);
            Assert.Equal("LV 2", assigning.Infos[(int)UILearningAssigning.InfoIndex.Next].LV.text);
            Assert.True(assigning.NotifyWindow.activeSelf);
            // The next level's question names the mastery; Cancel leaves it.
            TownSession.Press(assigning, "NextButton");
            Assert.Equal("Raise Support Mastery? It uses 20 Battle Exp.", assigning.CheckInfo.text);
            TownSession.Press(assigning.CheckWindow.transform, "Cancel");
            Assert.False(assigning.CheckWindow.activeSelf);
        }

        /// <summary>The learning screen's running course's buttons that a tap reaches now, with its lists' templates.</summary>
        private static string[] Offered(UILearningController learning)
        {
            return Array.FindAll(new[] { "Right/Start/PauseButton", "Right/Start/ContinueButton", "Right/Start/FinishButton", "Right/Start/AbandonButton", "ClassButton/Button", "CourseButton/Button" },
                path => learning.transform.Find(path).gameObject.activeInHierarchy);
        }

        private static string StartCourse(int courseID)
        {
            LitJson.JsonData request = new LitJson.JsonData();
            request["CourseID"] = courseID;
            return request.ToJson();
        }

        [Fact]
        public void ACourseIsStartedFromTheTaskNpcAndGivesItsGainsWhenItsTimeIsUp()
        {
            Server.Menus.GmLevels["student"] = 1;
            PlayerInfo player = TownSession.EnterTown("student", 1);
            GameTables.Reload();
            // Course 10801000 takes one 20200001.
            player.SendRPCSendGMCommand("additem 20200001 1");
            FrameLoop.RunFrames(15);

            // The course groups, then group 10801000's courses (10801001 needs level 2), then course
            // 10801000; the lists offer no running course's buttons.
            UILearningController learning = BaitoTests.OpenNpcOption<UILearningController>(2);
            Assert.Empty(Offered(learning));
            TownSession.Tap(learning.CourseView.Table.transform.Find("10801000/Button"));
            FrameLoop.RunFrames(5);
            Assert.Empty(Offered(learning));
            Assert.Null(learning.CourseView.Table.transform.Find("10801001"));
            Transform course = learning.CourseView.Table.transform.Find("10801000");
            TownSession.Tap(course.Find("Button"));
            Assert.Equal(":" + ItemDataUtility.GetItemName(20200001) + " * 1", course.GetComponent<UILearningCourseItem>().ConsumeContent.text);
            Assert.Equal("1", learning.DecisionButtonLabel.text);

            // Decided: the screen closes, the server takes the item and the screen shows the course running.
            TownSession.Press(learning, "DecisionButton");
            Assert.True(FrameLoop.RunUntil(() => !UILearningController.IsInitSelf && UILearningController.Instance.LearningState == UILearningController.LearningStateIndex.Start, 300));
            FrameLoop.RunFrames(5);
            UILearningController running = UILearningController.Instance;
            Assert.Equal("Basic Training", running.OnCourseTitleText.text);
            Assert.StartsWith("00:29:", running.ProgerssLabel.text);
            Assert.Equal(0, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(20200001, ItemFilterType.All));

            // Paused (its confirm window's OK), the course waits with the continue button out;
            // continued, it runs on.
            Assert.Equal(new[] { "Right/Start/PauseButton", "Right/Start/FinishButton", "Right/Start/AbandonButton" }, Offered(running));
            TownSession.Press(running.transform, "Right/Start/PauseButton");
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/UIConfirmWindow(Clone)") != null, 300));
            FrameLoop.RunFrames(5);
            Assert.Equal("Pause the course? Its time stands still until you continue.", GameObject.Find("UI Root/UIConfirmWindow(Clone)/Container/Info/Label").GetComponent<UILabel>().text);
            TownSession.Press(GameObject.Find("UI Root/UIConfirmWindow(Clone)/Container").transform, "OKButton");
            FrameLoop.RunFrames(15);
            Assert.Equal(UILearningController.LearningStateIndex.Pause, running.LearningState);
            Assert.Equal(new[] { "Right/Start/ContinueButton", "Right/Start/FinishButton", "Right/Start/AbandonButton" }, Offered(running));
            Assert.Equal("Paused", running.BottomInfoLabel.text);
            Click(running.ContinueButton);
            Assert.Equal(UILearningController.LearningStateIndex.Start, running.LearningState);
            Assert.StartsWith("00:29:", running.ProgerssLabel.text);
            Assert.True(running.PauseButton.gameObject.activeSelf);

            // Its thirty minutes pass; the finish button stops it and the result shows its gains (and
            // no running course's buttons).
            player.SendRPCSendGMCommand("learnpass 30");
            FrameLoop.RunFrames(15);
            TownSession.Press(running.transform, "Right/Start/FinishButton");
            Assert.True(FrameLoop.RunUntil(() => running.LearningState == UILearningController.LearningStateIndex.Over, 300));
            Assert.Equal("100", running.OverInfo[0].transform.Find("EXP/Label").GetComponent<UILabel>().text);
            Assert.Equal("10", running.OverInfo[0].transform.Find("Property/Value").GetComponent<UILabel>().text);
            Assert.Equal(100, player.GetCurPropVal("Exp"));
            Assert.Empty(Offered(running));
            TownSession.Press(running.transform, "Center/Over/ResultButton");
            TownSession.Press(running.OverInfo[0].transform, "CloseButton");
            FrameLoop.RunFrames(5);
            Assert.True(running == null);
            Assert.True(((BaseUIEventMeditaor)UserInputManager.Instance.UIEvent).IsActive);
        }

        [Fact]
        public void ACourseNeedsItsItemRunsOneAtATimeAndGivesNothingStoppedEarly()
        {
            Server.Menus.GmLevels["truant"] = 1;
            PlayerInfo player = TownSession.EnterTown("truant", 1);
            GameTables.Reload();
            // Without its item nothing starts.
            player.SendRPCLearning(new long[] { 0 }, StartCourse(10801000));
            FrameLoop.RunFrames(15);

            player.SendRPCSendGMCommand("additem 20200001 2");
            player.SendRPCLearning(new long[] { 0 }, StartCourse(10801000));
            player.SendRPCLearning(new long[] { 0 }, StartCourse(10801000));
            FrameLoop.RunFrames(15);
            // One taken: the first start without it was refused, the third while the second runs.
            Assert.Equal(1, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(20200001, ItemFilterType.All));

            player.SendRPCLearning(new long[] { 1 }, StartCourse(10801000));
            FrameLoop.RunFrames(30);
            Assert.Equal(UILearningController.LearningStateIndex.Over, UILearningController.Instance.LearningState);
            Assert.Equal(0, (int)player.CurrentLearningData["Exp"]);
            Assert.Equal(0, player.GetCurPropVal("Exp"));
        }

        [Fact]
        public void AMasteryLevelIsTakenInTurnAndOnlyWithItsExperience()
        {
            Server.Menus.GmLevels["scholar"] = 1;
            PlayerInfo player = TownSession.EnterTown("scholar", 1);
            GameTables.Reload();

            // Nothing in the pool: the server refuses the first level.
            player.SendRPCAssignLearning(BattleCategory);
            FrameLoop.RunFrames(15);
            Assert.Equal(0, player.GetCurPropVal("Class_" + Family));

            player.SendRPCSendGMCommand("learnexp BattleExp 30");
            player.SendRPCAssignLearning(BattleCategory);
            FrameLoop.RunFrames(15);
            Assert.Equal(Family, player.GetCurPropVal("Class_" + Family));
            // The first level is held: the category's row is not taken again; the family's next is.
            player.SendRPCAssignLearning(BattleCategory);
            FrameLoop.RunFrames(15);
            Assert.Equal(20, player.GetCurPropVal("BattleExp"));
            player.SendRPCAssignLearning(Family);
            FrameLoop.RunFrames(15);
            Assert.Equal(Family + 1, player.GetCurPropVal("Class_" + Family));
            Assert.Equal(0, player.GetCurPropVal("BattleExp"));
        }
    }
    /// <summary>
    /// The events list from the town's top bar: its Daily tab lists the weekday mission the
    /// calendar opens (40101001, Mondays), with the time it has left on a Monday and, shortly
    /// before the next Monday, the time to wait.
    /// </summary>
    [Collection("Tables")]
    public class EventListTests : TownSession
    {
        public EventListTests()
            : base("event-list-test")
        {
        }

        private static EventBehavior OpenList()
        {
            TownSession.Press(UIRootTopInfomation.Instance, "BtnEvent");
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/EventUI(Clone)") != null, 300));
            FrameLoop.RunFrames(30);
            InfiniteListPopulator list = GameObject.Find("UI Root/EventUI(Clone)").GetComponentInChildren<InfiniteListPopulator>();
            List<InfiniteItemBehavior> rows = list.ItemBehaviorPool.FindAll(c => c.gameObject.activeSelf);
            Assert.Single(rows);
            return (EventBehavior)rows[0];
        }

        private static string Shown(EventBehavior row, string label)
        {
            return row.transform.Find(label).GetComponent<UILabel>().text;
        }

        /// <summary>Enters the town and opens the list at the server's clock (its ServerTime answer): a Monday, a minute before noon.</summary>
        private static EventBehavior OpenListOnMonday(string account)
        {
            TownSession.EnterTown(account, 1);
            GameTables.Reload();
            CalendarComponent.Instance.ServerDateTime = new DateTime(2026, 12, 14, 11, 59, 0);
            return OpenList();
        }

        [Fact]
        public void TheDailyTabShowsTheWeekdayMissionOpenOnItsDayAndWaitingBeforeIt()
        {
            EventBehavior row = OpenListOnMonday("eventgoer");
            Assert.Equal(40101001, row.ThisMissionID);
            Assert.Equal(Localization.Get("1050") + " 12" + Localization.Get("475"), Shown(row, "_remainTimeHour"));
            Assert.True(row.transform.Find("_missionIsOpenDisplay").gameObject.activeSelf);
            Assert.Equal(50000001, row.TargetNpcID);

            // On the Sunday evening (within the constant EventsDisplayList's 5 days) it waits
            // three hours for the next Monday.
            TownSession.Press(EventListUIController.Instance, "EventListPage/CloseButton");
            FrameLoop.RunFrames(15);
            CalendarComponent.Instance.ServerDateTime = new DateTime(2026, 12, 20, 20, 59, 0);
            row = OpenList();
            Assert.Equal(Localization.Get("1027") + " 3" + Localization.Get("475"), Shown(row, "_remainTimeHour"));
            Assert.True(row.transform.Find("_missionIsCloseDisplay").gameObject.activeSelf);
            Assert.False(row.transform.Find("_missionIsOpenDisplay").gameObject.activeSelf);
        }

        [Fact]
        public void TheDailyTabListsTheWeekdayMissionDaysBeforeItOpens()
        {
            // On the Saturday at noon, a day and a half before the Monday, within the 5 days.
            TownSession.EnterTown("planner", 1);
            GameTables.Reload();
            CalendarComponent.Instance.ServerDateTime = new DateTime(2026, 12, 19, 12, 0, 0);
            EventBehavior row = OpenList();
            Assert.Equal(40101001, row.ThisMissionID);
            Assert.Equal(Localization.Get("1027") + " 1" + Localization.Get("474"), Shown(row, "_remainTimeHour"));
        }

        [Fact]
        public void ARowsWalkButtonWalksThePlayerToItsNpc()
        {
            // The player walks to the mission's NPC (the object named by its model ID, the store
            // NPC) and stops within reach, where the walk's end opens the store's menu; the list
            // closes, the top bar's walking sign shows on the way and the list opened again shows
            // the row walking.
            TownSession.Press(OpenListOnMonday("wanderer"), "WalkButton");
            Transform npc = GameObject.Find(GameScenes.StoreNpcID).transform;
            Transform me = MainPlayerInfoComponent.Current.transform;
            Assert.True(Vector3.Distance(npc.position, me.position) > 5f);
            FrameLoop.RunFrames(15);
            Assert.False(EventListUIController.Instance.transform.Find("EventListPage").gameObject.activeSelf);
            Assert.True(AutoGuidePlay.Instance.transform.Find("Play").gameObject.activeSelf);
            Assert.True(OpenList().transform.Find("_walkingDisplay").gameObject.activeSelf);
            TownSession.Press(EventListUIController.Instance, "EventListPage/CloseButton");
            Assert.True(FrameLoop.RunUntil(() => Vector3.Distance(npc.position, me.position) <= 1.5f && !UserInputManager.Instance.JoystickMediator.IsAutoWalk, 900));
            FrameLoop.RunFrames(30);
            Assert.InRange(Vector3.Distance(npc.position, me.position), 1f, 1.5f);
            Assert.True(BusinessMenu.IsOpen);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIObjStoreTalker>());
        }
    }
}
