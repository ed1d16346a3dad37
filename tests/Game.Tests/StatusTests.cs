using System;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;

namespace Game.Tests
{
    /// <summary>
    /// The status, exmemory, awake and costume pages from the town's main UI, and the options menu:
    /// the GM report and the serial code as OptionGMReport and OptionSerial send them, answered by
    /// the game-server stand-in; the news page's web view.
    /// </summary>
    [Collection("Tables")]
    public class StatusTests : TownSession
    {
        private readonly List<long[]> _reportResults = new List<long[]>();
        private readonly List<string> _awakeAnswers = new List<string>();

        public StatusTests()
            : base("status-test")
        {
        }

        private PlayerInfo EnterTown(string account)
        {
            PlayerInfo player = TownSession.EnterTown(account);
            player.SetMiscAckHandler(PlayerInfoRPC_MiscAck.CustomerServiceReport, (args, data) => _reportResults.Add(args));
            player.SetMiscAckHandler(PlayerInfoRPC_MiscAck.AwakeUpgradeData, (args, key) => _awakeAnswers.Add(key + "=" + args[0]));
            player.SetMiscAckHandler(PlayerInfoRPC_MiscAck.AwakeOpenVertexData, (args, data) => _awakeAnswers.Add("open " + data));
            player.SetMiscAckHandler(PlayerInfoRPC_MiscAck.AwakeGroupOpenListData, (args, data) => _awakeAnswers.Add("groups " + data));
            return player;
        }

        /// <summary>
        /// The report as OptionGMReport.OnClickSend encodes it.
        /// </summary>
        private static void SendReport(PlayerInfo player, ReportServiceCategory category, string mail, string content)
        {
            Dictionary<string, object> dataDict = new Dictionary<string, object>();
            dataDict.Add("type", (int)category);
            dataDict.Add("e-mail", mail);
            dataDict.Add("title", "Help");
            dataDict.Add("content", content);
            player.SendRPCGMReport(NormalDictCodec.Encode(dataDict));
            FrameLoop.RunFrames(15);
        }

        /// <summary>
        /// The code as OptionSerial.OnClickDecision converts and sends it.
        /// </summary>
        private static void SendSerial(PlayerInfo player, string entered)
        {
            string code = CodeTable.Instance.Conversion(entered);
            player.SendRPC((byte)PlayerInfoRPC.MiscCmd, (int)PlayerInfoRPC_MiscCmd.SerialNumber, new long[0], code);
            FrameLoop.RunFrames(15);
        }

        [Fact]
        public void AReportWithoutContentAndAUsedOrWrongSerialCodeAreRefused()
        {
            PlayerInfo player = EnterTown("reporter");

            SendReport(player, ReportServiceCategory.Other, "me@example.com", string.Empty);
            Assert.Equal(new[] { 0L }, _reportResults.ConvertAll(a => a[0]).ToArray());
            Assert.Empty(Server.Status.Reports);

            Server.Status.AddSerial(CodeTable.Instance.Conversion("きゃあいう"));
            SendSerial(player, "きゃあいう");
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");
            SendSerial(player, "きゃあいう");
            Assert.Equal("This serial code has already been used.", UIWarningInfo.Instance.DialogueLabel.text);
            SendSerial(player, "あいうえ");
            Assert.Equal("This serial code is not valid.", UIWarningInfo.Instance.DialogueLabel.text);
            // Three kana are not converted, so the entered text goes out as it is.
            SendSerial(player, "あいう");
            Assert.Equal("A serial code has 16 characters.", UIWarningInfo.Instance.DialogueLabel.text);
        }

        [Fact]
        public void AwakeVertexOpensAfterTheOneBeforeItAndSpendsItsFragments()
        {
            PlayerInfo player = EnterTown("awaker");
            WBAvatarData role = Server.FindAccount("awaker").PlayingRole;
            Server.Status.GrantFragments(role, (int)AwakeInsideConsumeData.ConsumeEnum.Fragment1, 7);
            FrameLoop.RunFrames(15);
            _awakeAnswers.Clear();

            // Vertex 2 of group 1 follows vertex 1, which is not open yet: no answer.
            player.SendRPCAwakeUpdate(1, 2);
            FrameLoop.RunFrames(15);
            Assert.Empty(_awakeAnswers);

            // Vertex 1 costs 5 of the first fragment (the awake table's consumption columns).
            player.SendRPCAwakeUpdate(1, 1);
            FrameLoop.RunFrames(15);
            // The group's count comes before the open vertices, on which the page reads it.
            Assert.Equal(new[] { "AwakeFragment1=2", "groups {\"1\":1,\"2\":0}", "open {\"11\":1}" }, _awakeAnswers.ToArray());
            Assert.Equal(2, Server.Status.AwakeOf(role).Fragments[1]);

            // Vertex 2 is reachable now but 2 fragments are short of its 5: the message says so.
            player.SendRPCAwakeUpdate(1, 2);
            FrameLoop.RunFrames(15);
            Assert.Equal(3, _awakeAnswers.Count);
            Assert.Equal("Not enough memory fragments.", UIWarningInfo.Instance.DialogueLabel.text);

            // Another role of the account, entered next, has its own tree: nothing open.
            ReturnToRoleScreen();
            EnterWithRole("awaker2");
            LoadTownMap();
            Assert.Empty(MainUIMediator.Instance.AwakeOpenVertexDict);
            Assert.Equal(0, MainUIMediator.Instance.AwakeLevelGroupOpenVertexCountDict["1"]);
        }

        /// <summary>
        /// The main menu from the HUD's menu button, then the main page's status button
        /// (PlayerInfoPage: the skill page's tab bar and the status panel); the tabs lead to the
        /// skill-info, slot and exmemory groups.
        /// </summary>
        internal static UIObjSkillPageButtons OpenStatusPage()
        {
            new TownMainPage().Press("BtnPlayerInfo");
            FrameLoop.RunFrames(30);
            return UIMgrMainUI.Instance.GetComponentInChildren<UIObjSkillPageButtons>();
        }

        [Fact]
        public void ExmemoryPieceSpendsFragmentsAndTheLevelFollowsItsRow()
        {
            PlayerInfo player = EnterTown("rememberer");
            WBAvatarData role = Server.FindAccount("rememberer").PlayingRole;
            Server.Status.GrantMemoryFragments(role, 10);
            FrameLoop.RunFrames(15);
            TownSession.Press(OpenStatusPage(), "BtnExmemory");
            FrameLoop.RunFrames(30);
            UIExmemoryLeft left = UIMgrMainUI.Instance.GetComponentInChildren<UIExmemoryLeft>();
            Assert.Equal("0", left.StatusLevel[1].text);

            // Piece 1 of level 0's row: 5 fragments, confirmed in the box, then its animation plays.
            Click(left.StatusPiece[0].transform);
            Assert.True(left.CheckBox.activeSelf);
            Click(left.CheckBox.transform.Find("Yes"));
            Assert.True(FrameLoop.RunUntil(() => left.StatusLevel[1].text == "1", 600));
            Assert.Equal("0", left.StatusLevel[0].text);
            Assert.Equal(5, BasePlayerInfoMediator<MainUIMediator>.Instance.Fragment);

            // The server takes a piece once a level: piece 1 again changes nothing.
            player.SendRPCExmemory(1);
            FrameLoop.RunFrames(15);
            Assert.Equal(new List<int> { 0, 1, 0, 0, 0, 0, 0, 0, 0, 0 }, Server.Status.ExmemoryOf(role).Levels);

            // Piece 2, paid with exactly the 5 left, completes the row: the overall level goes up.
            Click(left.StatusPiece[1].transform);
            Click(left.CheckBox.transform.Find("Yes"));
            Assert.True(FrameLoop.RunUntil(() => left.StatusLevel[0].text == "1", 600));
            Assert.Equal(0, BasePlayerInfoMediator<MainUIMediator>.Instance.Fragment);

            // Level 1's row asks 8: the page itself refuses.
            Click(left.StatusPiece[0].transform);
            Click(left.CheckBox.transform.Find("Yes"));
            Assert.Equal("Not enough memory fragments.", UIWarningInfo.Instance.DialogueLabel.text);
        }

        [Fact]
        public void StatusPageShowsTheClassAttributesAndWhatAWornEquipAdds()
        {
            Server.Menus.GmLevels["stats"] = 1;
            PlayerInfo player = TownSession.EnterTown("stats");
            player.SendRPCSendGMCommand("additem 20010001");
            FrameLoop.RunFrames(15);
            UIObjSkillPageButtons tabs = OpenStatusPage();
            UIObjAbliltyInfo status = UIMgrMainUI.Instance.GetComponentInChildren<UIObjAbliltyInfo>();
            // Class 1 at level 1 (the character table).
            Assert.Equal("10", status.LightAtk.ValueLabel.text);
            Assert.Equal("5", status.LightDef.ValueLabel.text);

            // The ring worn as the equip page sends it (ATK_LIGHT 20, DEF_LIGHT 5), then the tab
            // shown again.
            Equip ring = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem(ContainerMediator.BackPack, 0) as Equip;
            BasePlayerInfoMediator<EquipMediator>.Instance.SendEquipOperation(EquipOperation.On, ring);
            FrameLoop.RunFrames(15);
            TownSession.Press(tabs, "BtnSkillInfo");
            FrameLoop.RunFrames(30);
            TownSession.Press(tabs, "BtnPlayerAttr");
            FrameLoop.RunFrames(30);
            Assert.Equal("30", status.LightAtk.ValueLabel.text);
            Assert.Equal("10", status.LightDef.ValueLabel.text);

            // The top bar's close leaves the menu.
            Click(UIMgrMainUI.Instance.GetComponentInChildren<UIObjPlayerInfoTop>().transform.Find("CloseButton"));
            Assert.True(FrameLoop.RunUntil(() => !UIMgrMainUI.Instance.IsOpened, 150));
        }

        [Fact]
        public void AwakePageOpensAVertexOnceItsFragmentsAreThere()
        {
            TownSession.EnterTown("awakener");
            WBAvatarData role = Server.FindAccount("awakener").PlayingRole;
            int fragment1 = (int)AwakeInsideConsumeData.ConsumeEnum.Fragment1;
            Server.Status.GrantFragments(role, fragment1, 4);
            FrameLoop.RunFrames(15);

            List<string> errors = new List<string>();
            Action<string, LogType> listener = (text, type) => { if (type == LogType.Error) { errors.Add(text); } };
            Debug.LogWritten += listener;

            // The main page's awake button loads the page; its vertex list's first vertex opens
            // its info with the inner vertices.
            new TownMainPage().Press("BtnAwake");
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/AwakePage(Clone)") != null, 300));
            Assert.Equal("Empty", UIMgrMainUI.Instance.NowGroup);
            UIAwakeController page = GameObject.Find("UI Root/AwakePage(Clone)").GetComponent<UIAwakeController>();
            UIAwakeInfo info = page.AwakeInfo;
            // The info's buttons show with its panel, once a vertex opens it.
            Assert.False(info.SkillInfoButton.gameObject.activeInHierarchy);
            Assert.True(FrameLoop.RunUntil(() => page.AwakeVertexList.ScrollView.GetComponentInChildren<UIAwakeVertex>() != null, 300));
            // The first vertex glows (nothing before it); the second waits for the first's last
            // inner vertex.
            Transform outer = page.AwakeVertexList.ScrollView.transform;
            Assert.True(outer.Find("11").GetComponent<UIAwakeVertex>().IconGlow.gameObject.activeSelf);
            Assert.False(outer.Find("12").GetComponent<UIAwakeVertex>().IconGlow.gameObject.activeSelf);
            // The piece button lists the fragments held, of every kind; its close button closes the list.
            TownSession.Press(page.transform, "PieceButton");
            FrameLoop.RunFrames(30);
            Assert.Equal(new[] { "4", "0", "0" }, Array.ConvertAll(page.AwakePieceList.AwakePieces, piece => piece.OwnQuantity.text));
            TownSession.Press(page.AwakePieceList.transform, "CloseButton");
            FrameLoop.RunFrames(30);
            Assert.False(page.AwakePieceList.gameObject.activeSelf);
            TownSession.Press(outer, "11");
            Assert.True(FrameLoop.RunUntil(() => info.GetComponentInChildren<UIAwakeVertex>() != null, 300));
            Assert.Equal("4", info.AwakePieces[0].OwnQuantity.text);
            TownSession.Press(info.AwakeButton.transform.parent, info.AwakeButton.name);
            Assert.Equal("Not enough memory fragments.", UIWarningInfo.Instance.DialogueLabel.text);
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");

            Server.Status.GrantFragments(role, fragment1, 1);
            FrameLoop.RunFrames(15);
            TownSession.Tap(info.GetComponentInChildren<UIAwakeVertex>().gameObject);
            Assert.True(info.AwakeButton.gameObject.activeSelf);
            TownSession.Tap(info.AwakeButton.gameObject);
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/DoubleButtonInfo(Clone)") != null
                && GameObject.Find("UI Root/DoubleButtonInfo(Clone)").activeSelf, 300));
            TownSession.Press(GameObject.Find("UI Root/DoubleButtonInfo(Clone)").transform, "OKButton");
            FrameLoop.RunFrames(60);
            Assert.True(BasePlayerInfoMediator<MainUIMediator>.Instance.AwakeOpenVertexDict.ContainsKey("11"));
            Assert.Equal("0", info.AwakePieces[0].OwnQuantity.text);
            Assert.False(info.AwakeButton.gameObject.activeSelf);
            // The vertex list lights the opened inner vertex; the skill vertex taught Slash Lv.1.
            Assert.True(page.AwakeVertexList.InfoParentTrans.Find("11").GetComponent<UIAwakeVertex>().IsOpen);
            Assert.Equal(1, BasePlayerInfoMediator<SkillMediator>.Instance.SkillGroupIDToCurrentLevel[10000101]);

            // The vertex's skill info lists the skill's levels; its close button closes it.
            TownSession.Tap(info.SkillInfoButton.gameObject);
            Assert.True(FrameLoop.RunUntil(() => page.SkillInfoPage.GetComponentInChildren<UIAwakeSkillCell>() != null
                && page.SkillInfoPage.GetComponentInChildren<UIAwakeSkillCell>().SkillName.text != string.Empty, 300));
            Assert.Equal("icon_slash", page.SkillInfoPage.SkillIcon.spriteName);
            Assert.Equal(new[] { "Slash Lv.1", "Slash Lv.2", "Slash Lv.3", "Slash Lv.4", "Slash Lv.5" },
                Array.ConvertAll(page.SkillInfoPage.GetComponentsInChildren<UIAwakeSkillCell>(), cell => cell.SkillName.text));
            TownSession.Press(page.SkillInfoPage.DisplaySet.transform, "CloseButton");
            FrameLoop.RunFrames(30);
            Assert.False(page.SkillInfoPage.DisplaySet.activeSelf);
            // The info panel's background closes it.
            TownSession.Tap(info.BlackButton);
            FrameLoop.RunFrames(30);
            Assert.False(info.DisplaySet.activeSelf);
            Assert.False(info.SkillInfoButton.gameObject.activeInHierarchy);
            // The page's close leaves it and the menu.
            Click(page.AwakeTop.CloseButton);
            Assert.True(page == null);
            Debug.LogWritten -= listener;
            Assert.Empty(errors);
        }

        /// <summary>
        /// Every inner vertex of outer vertex 1 opened by taps: the last (a skill vertex) plays the
        /// awakening (its tap skips it), the page comes back with vertex 1 done and vertex 2 lit,
        /// whose tree opens; the attribute vertices raise the player's values.
        /// </summary>
        [Fact]
        public void OpeningAWholeOuterVertexAwakensAndLightsTheNext()
        {
            PlayerInfo player = TownSession.EnterTown("awakening");
            WBAvatarData role = Server.FindAccount("awakening").PlayingRole;
            Server.Status.GrantFragments(role, (int)AwakeInsideConsumeData.ConsumeEnum.Fragment1, 50);
            FrameLoop.RunFrames(15);
            new TownMainPage().Press("BtnAwake");
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/AwakePage(Clone)") != null, 300));
            UIAwakeController page = GameObject.Find("UI Root/AwakePage(Clone)").GetComponent<UIAwakeController>();
            UIAwakeInfo info = page.AwakeInfo;
            Assert.True(FrameLoop.RunUntil(() => page.AwakeVertexList.ScrollView.GetComponentInChildren<UIAwakeVertex>() != null, 300));
            Transform outer = page.AwakeVertexList.ScrollView.transform;
            TownSession.Press(outer, "11");
            for (int uid = 1; uid <= 10; uid++)
            {
                Assert.True(FrameLoop.RunUntil(() => page.AwakeVertexList.InfoParentTrans.Find("1" + uid) != null, 300));
                UIAwakeVertex inner = page.AwakeVertexList.InfoParentTrans.Find("1" + uid).GetComponent<UIAwakeVertex>();
                TownSession.Tap(inner.gameObject);
                TownSession.Tap(info.AwakeButton.gameObject);
                Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/DoubleButtonInfo(Clone)") != null
                    && GameObject.Find("UI Root/DoubleButtonInfo(Clone)").activeSelf, 300));
                TownSession.Press(GameObject.Find("UI Root/DoubleButtonInfo(Clone)").transform, "OKButton");
                Assert.True(FrameLoop.RunUntil(() => inner.IsOpen && (uid == 10 || !Singleton<BlockingPanel>.Instance.IsBlocking), 600));
                Assert.Equal(uid + "/10", outer.Find("11").GetComponent<UIAwakeVertex>().TotalCount.text);
            }

            // The awakening plays; a tap skips it. The page comes back without the info panel.
            Func<UIAwakeAnimationController> awakening = UnityEngine.Object.FindObjectOfType<UIAwakeAnimationController>;
            Assert.True(FrameLoop.RunUntil(() => awakening() != null && awakening().EventTrigger.onClick.Count > 0, 600));
            TownSession.Tap(awakening().EventTrigger.gameObject);
            FrameLoop.RunFrames(1);
            Assert.True(awakening() == null);
            Assert.True(FrameLoop.RunUntil(() => !info.DisplaySet.activeSelf && outer.gameObject.activeInHierarchy, 600));
            Assert.True(FrameLoop.RunUntil(() => outer.Find("12").GetComponent<UIAwakeVertex>().IconGlow.gameObject.activeSelf, 600));
            Assert.True(outer.Find("11").GetComponent<UIAwakeVertex>().IsOpen);
            TownSession.Press(outer, "12");
            Assert.True(FrameLoop.RunUntil(() => page.AwakeVertexList.InfoParentTrans.Find("21") != null, 300));
            Assert.Equal("0/10", outer.Find("12").GetComponent<UIAwakeVertex>().TotalCount.text);

            // Max HP: class 1's 110, +10 (flat), then +1% of that; the status page's light attack:
            // 10, +10.
            Assert.Equal(121, player.CombatInfo.FinalAttrData["HP_MAX"]);
            TownSession.Tap(info.BlackButton);
            FrameLoop.RunFrames(30);
            Click(page.AwakeTop.CloseButton);
            OpenStatusPage();
            Assert.Equal("20", UIMgrMainUI.Instance.GetComponentInChildren<UIObjAbliltyInfo>().LightAtk.ValueLabel.text);
            Assert.Empty(LoggedExceptions);
        }

        [Fact]
        public void SubAvatarIsSetInAnOpenSlotForItsPosition()
        {
            Server.Menus.GmLevels["dresser"] = 1;
            PlayerInfo player = EnterTown("dresser");
            player.SendRPCSendGMCommand("additem 60400001");
            FrameLoop.RunFrames(15);
            // The first free backpack slot.
            const int itemPos = 0;

            // A hair piece goes in the first hair slot; the slots opening above level 1 stay locked.
            player.SendRPCSubAvatarEquipOperation(BackPack.CMD_SUB_EQUIP, "SubAvatarHair", "SubAvatar0", itemPos);
            FrameLoop.RunFrames(15);
            Dictionary<string, SubAvatarUtility.SubAvatarData> slots = player.NewSubAvaterData["SubAvatarHair"];
            Assert.Equal(new[] { itemPos, -2, -2, -2 }, new List<SubAvatarUtility.SubAvatarData>(slots.Values).ConvertAll(d => d.ItemPos).ToArray());

            // Not into a locked slot, nor into another position's slots.
            player.NewSubAvaterData.Clear();
            player.SendRPCSubAvatarEquipOperation(BackPack.CMD_SUB_EQUIP, "SubAvatarHair", "SubAvatar1", itemPos);
            player.SendRPCSubAvatarEquipOperation(BackPack.CMD_SUB_EQUIP, "SubAvatarHead", "SubAvatar0", itemPos);
            FrameLoop.RunFrames(15);
            Assert.Empty(player.NewSubAvaterData);

            // Worn as the main hair avatar, as AvatarMediator sends it.
            player.SendRPCAvatarEquipOperation((int)EquipOperation.On, "Hair", itemPos);
            FrameLoop.RunFrames(15);
            Assert.Equal(itemPos, Server.Status.AvatarsOf(Server.FindAccount("dresser").PlayingRole)["Hair"]);
        }
    }

    [Collection("Tables")]
    public class StatusRuleTests
    {

        [Fact]
        public void ExmemoryLevelsAreReadOverallFirstFromTheServersList()
        {
            Assert.Equal(new List<int> { 3, 10, 0 }, global::Protocol.ExmemoryData.Decode("[3,10,0]").MemberList);
            Assert.Empty(global::Protocol.ExmemoryData.Decode(string.Empty).MemberList);
        }

        [Fact]
        public void SerialCodeIsConvertedOnlyWhenEveryKanaMapsToFourGroups()
        {
            Assert.Equal("A262A222B222C222", CodeTable.Instance.Conversion("きゃあいう"));
            Assert.Equal("A322A222B222C222", CodeTable.Instance.Conversion("アあいう"));
            Assert.Equal("A238B238C238D238", CodeTable.Instance.Conversion("だぢづで"));
            Assert.Equal("あいう", CodeTable.Instance.Conversion("あいう"));
            Assert.Equal("あいうX", CodeTable.Instance.Conversion("あいうX"));
            Assert.Equal("きゃあいうえ", CodeTable.Instance.Conversion("きゃあいうえ"));
        }

        [Fact]
        public void ReportNeedsOneWholeEmailAddress()
        {
            Assert.True(RegexUtilities.IsValidEmail("player.one@mail.example.com"));
            Assert.False(RegexUtilities.IsValidEmail(string.Empty));
            Assert.False(RegexUtilities.IsValidEmail(null));
            Assert.False(RegexUtilities.IsValidEmail("player@mail"));
            Assert.False(RegexUtilities.IsValidEmail("a@b.com c@d.com"));
        }

        [Fact]
        public void SavedQualityOptionReplacesTheCurrentLevelOnDetect()
        {
            int level = QualitySettings.GetQualityLevel();
            int saved = level == 1 ? 2 : 1;
            PlayerPrefs.SetInt("USER_QUALITY_OPTION", saved);
            new GameObject("Quality").AddComponent<QualityManager>().DetectQuality();
            Assert.Equal(saved, QualitySettings.GetQualityLevel());
            QualitySettings.SetQualityLevel(level);
            PlayerPrefs.DeleteKey("USER_QUALITY_OPTION");
        }

        [Fact]
        public void NewsWebViewLoadsNothingOffMobileButStillTurnsOnAndOff()
        {
            GameObject news = new GameObject("News");
            WebViewController controller = news.AddComponent<WebViewController>();
            controller.ToggleWebView(true);
            WebViewObject view = news.GetComponent<WebViewObject>();
            Assert.NotNull(view);
            Assert.True(view.visibility);
            controller.ToggleWebView(false);
            Assert.False(view.visibility);
        }
    }
}
