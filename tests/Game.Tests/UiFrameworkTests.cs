using System;
using System.Collections.Generic;
using System.IO;
using OBDATEC;
using OBDATEC.Common;
using Player;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;

namespace Game.Tests
{
    [Collection("Tables")]
    public class UiFrameworkTests
    {
        private static void BootToLogin()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", Path.Combine(Path.GetTempPath(), "ui-test-" + Guid.NewGuid().ToString("N")));
            FrameLoop.Reset();
            GameScenes.Register();
            FrameLoop.LoadFirstScene();
            Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == GameScenes.Login, 900));
            FrameLoop.RunFrames(30);
        }

        [Fact]
        public void DialogsOpenFromTheirPrefabsAndCloseByHandOrAllAtOnce()
        {
            BootToLogin();

            // A system message: its text is read through the message table, shown in the
            // one-button dialog of the CommonUI pool (kept across scenes); showing it drops every blocking.
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.LoadUI, 50);
            MessageManager.Instance.SendMessage(SystemMessageType.PressEnter);
            UIWarningInfo warning = UIWarningInfo.Instance;
            Assert.Same(PathologicalGames.PoolManager.Pools["CommonUI"].transform, warning.transform.parent);
            Assert.True(warning.gameObject.activeInHierarchy);
            Assert.Equal("Press Enter.", warning.DialogueLabel.text);
            Assert.Equal("OK", warning.BtnLabel.text);
            Assert.False(Singleton<BlockingPanel>.Instance.IsBlocking);
            Assert.True(BusinessMenu.IsOpen);

            TownSession.Press(warning, "DecisionButton");
            Assert.False(warning.gameObject.activeSelf);
            Assert.False(BusinessMenu.IsOpen);

            // The two-button dialog loads its prefab asynchronously, then records itself;
            // closing everything answers it with "cancel".
            List<bool> answers = new List<bool>();
            Message2ButtonManager.Instance.Init("518", "523", answer => answers.Add(answer), "Bob");
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/DoubleButtonInfo(Clone)") != null, 300));
            Message2ButtonManager dialog = GameObject.Find("UI Root/DoubleButtonInfo(Clone)").GetComponent<Message2ButtonManager>();
            Assert.Equal("Delete Bob?", dialog.Message.text);
            Assert.Equal("Delete", dialog.Type.text);

            UIStateRecorder.Instance.TurnOffAllOpenedUI();
            Assert.False(dialog.gameObject.activeSelf);
            Assert.Equal(new[] { false }, answers.ToArray());
        }
            [Fact]
        public void ListFillsItsPooledCellsFromTheDataAndUnblocksWhenDone()
        {
            BootToLogin();
            GameObject cellPrefab = Resources.AddPrefab("ResourcesAB/CommonUINew/FriendCell", root =>
            {
                root.tag = "ListItem";
                FriendCellBehavior cell = root.AddComponent<FriendCellBehavior>();
                cell.DisplaySet = root.AddComponent<UIWidget>();
                cell.PlayerName = new GameObject("Name").AddComponent<UILabel>();
                cell.PlayerName.transform.SetParent(root.transform, false);
                root.AddComponent<BoxCollider>();
            });
            GameObject list = new GameObject("FriendList");
            list.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 400, 300);
            InfiniteScrollView view = list.AddComponent<InfiniteScrollView>();
            UITable table = new GameObject("Table").AddComponent<UITable>();
            table.transform.SetParent(list.transform, false);
            table.columns = 1;
            InfiniteListPopulator populator = list.AddComponent<InfiniteListPopulator>();
            populator.ItemPrefab = cellPrefab.transform;
            populator.Table = table;
            populator.DraggablePanel = view;
            populator.CellHeight = 100;
            FrameLoop.RunFrames(1);

            populator.InitTableView(new System.Collections.ArrayList { "Ann", "Bob", "Cid" });
            Assert.True(Singleton<BlockingPanel>.Instance.IsBlocking);
            FrameLoop.RunFrames(30);

            // 300 / 100 visible rows plus 5 spare: 8 pooled cells, three of them showing data.
            Assert.Equal(8, populator.ItemsPool.Count);
            string[] shown = populator.ItemBehaviorPool.FindAll(c => c.gameObject.activeSelf)
                .ConvertAll(c => ((FriendCellBehavior)c).PlayerName.text).ToArray();
            Assert.Equal(new[] { "Ann", "Bob", "Cid" }, shown);
            Assert.Equal(1f, populator.ItemBehaviorPool[0].DisplaySet.alpha);
            Assert.False(Singleton<BlockingPanel>.Instance.IsBlocking);
        }
            private class ListLogger : Zenlebex.Framework.Logging.ICommonLogger
        {
            public List<string> Errors = new List<string>();

            public void Debug(object message) { }
            public void Error(object message) { lock (Errors) Errors.Add(message.ToString()); }
            public void Warn(object message) { }
        }

        [Fact]
        public void SystemMessageNumberGivesItsSixDigitKeyAndOneMissingFromTheTableIsLogged()
        {
            ListLogger logger = new ListLogger();
            Zenlebex.Framework.Logging.CommonLogger.SetLogger(logger);
            BaseData<int, MessageData>.Data[355] = new MessageData();

            Assert.Equal("SYS000355", MessageManager.Instance.GetSysMsgID(355));
            Assert.Empty(logger.Errors);
            Assert.Equal("SYS009999", MessageManager.Instance.GetSysMsgID(9999));
            Assert.Equal(new[] { "[MessageManager.GetSysMsgID] No system message 9999" }, logger.Errors.ToArray());
        }

        [Fact]
        public void MediatorsAreSetUpOnTheGameSystemAndMadeAgainAfterBeingDropped()
        {
            BootToLogin();
            GameObject system = GameObject.Find("GameSystem");

            PlayerInfoMediatorManager.Init();
            SubAvatarMediator mediator = system.GetComponent<SubAvatarMediator>();
            Assert.NotNull(mediator);
            Assert.NotNull(system.GetComponent<CalandarPerformanceMediator>());
            Assert.Same(mediator, BasePlayerInfoMediator<SubAvatarMediator>.Instance);

            // The role screen drops every mediator on the GameSystem object.
            foreach (BasePlayerInfoMediator m in system.GetComponents<BasePlayerInfoMediator>())
            {
                UnityEngine.Object.Destroy(m);
            }
            FrameLoop.RunFrames(1);
            Assert.False(BasePlayerInfoMediator<SubAvatarMediator>.IsExistInstance);
            SubAvatarMediator again = BasePlayerInfoMediator<SubAvatarMediator>.Instance;
            Assert.NotSame(mediator, again);
            Assert.Same(system, again.gameObject);
        }

        [Fact]
        public void AtlasIsKeptAfterItsFirstLoadAndAMissingOneLoadsBlank()
        {
            BootToLogin();
            ListLogger logger = new ListLogger();
            Zenlebex.Framework.Logging.CommonLogger.SetLogger(logger);
            UIAtlas atlas = Resources.AddPrefab("ResourcesAB/Atlas/UIicon_98", root => root.AddComponent<UIAtlas>()).GetComponent<UIAtlas>();
            UISprite icon = new GameObject("Icon").AddComponent<UISprite>();
            UISprite other = new GameObject("Other").AddComponent<UISprite>();

            UIAtlasLoader.LoadAtlas("UIicon_98", icon, icon);
            UIAtlasLoader.LoadAtlas("UIicon_99", other, other);
            FrameLoop.RunFrames(30);

            Assert.Same(atlas, icon.atlas);
            Assert.True(UIAtlasLoader.IsContainAtlas("UIicon_98"));
            Assert.Equal("UIicon_99", other.atlas.name);
            Assert.Empty(logger.Errors);
        }
            [Fact]
        public void DialogShownWithoutChangingTheBusinessMenuLeavesItAsItWas()
        {
            BootToLogin();
            BusinessMenu.Close();
            List<object> args = new List<object> { "Ann" };

            UIWarningInfo.Instance.ShowWithoutChangeBusinessMenu("518", "188", null, args);
            Assert.Equal("Delete Ann?", UIWarningInfo.Instance.DialogueLabel.text);
            Assert.False(BusinessMenu.IsOpen);
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");
            Assert.False(BusinessMenu.IsOpen);
            Assert.False(UIWarningInfo.Instance.gameObject.activeSelf);
        }
    }

    /// <summary>
    /// The UI framework from the town: the main page's groups shown by name, a page opened from
    /// its prefab and gone back from, every recorded screen closed at once.
    /// </summary>
    [Collection("Tables")]
    public class UiFrameworkTownTests : TownSession
    {
        public UiFrameworkTownTests()
            : base("ui-town-test")
        {
        }

        [Fact]
        public void MainPageGroupsChangeByNameAndAPageOpenedFromThemGoesBack()
        {
            EnterTown("framer");
            TownMainPage main = new TownMainPage();
            Assert.Same(main.Manager, BasePlayerInfoMediator<MainUIMediator>.Instance.GroupManager);
            Assert.Equal("MainPage", main.Manager.NowGroup);
            Assert.Equal("framer", main.TopInfo.NameLabel.text);
            Assert.True(main.Shows(main.Buttons));

            main.Press("BtnPlayerInfo");
            FrameLoop.RunFrames(30);
            Assert.Equal("PlayerInfoPage", main.Manager.NowGroup);
            Assert.False(main.Shows(main.Buttons));
            main.Manager.ChangeToPrev();
            FrameLoop.RunFrames(30);
            Assert.True(main.Shows(main.Buttons));

            // The option button loads the option menu's prefab under UI Root; the main page's
            // groups switch to the empty one until the menu's state controller returns them.
            TownSession.Press(main.TopInfo, "BtnOption");
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/OptionMainMenu(Clone)") != null, 300));
            FrameLoop.RunFrames(30);
            OptionMainMenu menu = GameObject.Find("UI Root/OptionMainMenu(Clone)").GetComponent<OptionMainMenu>();
            Assert.True(menu.gameObject.activeInHierarchy);
            Assert.Equal("Empty", main.Manager.NowGroup);
            Assert.False(main.Shows(main.Buttons));

            TownSession.Tap(menu.transform.Find("ReturnButton").gameObject);
            FrameLoop.RunFrames(30);
            Assert.Null(GameObject.Find("UI Root/OptionMainMenu(Clone)"));
            Assert.Equal("MainPage", main.Manager.NowGroup);
            Assert.True(main.Shows(main.Buttons));

            // The main page recorded itself when it opened: closing every screen closes it.
            UIStateRecorder.Instance.TurnOffAllOpenedUI();
            FrameLoop.RunFrames(30);
            Assert.False(main.Manager.IsOpened);
            Assert.False(main.Shows(main.Buttons));

            // Opened again, its close button closes it.
            main = new TownMainPage();
            TownSession.Press(main.TopInfo, "BtnClose");
            FrameLoop.RunFrames(30);
            Assert.False(main.Manager.IsOpened);
        }
    }
}
