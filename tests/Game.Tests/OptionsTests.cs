using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The option menu from the town's main page: settings saved, the serial code and the GM report
    /// sent from their pages and answered by the game-server stand-in, the news page's web view.
    /// </summary>
    [Collection("Tables")]
    public class OptionsTests : TownSession
    {
        public OptionsTests()
            : base("options-test")
        {
        }

        /// <summary>
        /// Looks the clone up by its full path, waits within RunUntil's limit of 300 until it
        /// exists and is active, then lets two more frames pass before the component is read.
        /// </summary>
        private static T Page<T>(string prefab) where T : Component
        {
            // The lookup is repeated inside the condition because the clone may not exist yet; the
            // && stops activeSelf from being read on a null result.
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/" + prefab + "(Clone)") != null
                && GameObject.Find("UI Root/" + prefab + "(Clone)").activeSelf, 300));
            FrameLoop.RunFrames(2);
            return GameObject.Find("UI Root/" + prefab + "(Clone)").GetComponent<T>();
        }

        private static OptionMainMenu OpenOptions()
        {
            // A new TownMainPage is made on each call, so it works on whatever town UI exists now,
            // including after a re-entry.
            TownMainPage main = new TownMainPage();
            TownSession.Press(main.TopInfo, "BtnOption");
            return Page<OptionMainMenu>("OptionMainMenu");
        }

        /// <summary>A drag as NGUI's camera sends it to the pressed object: the press, the move, the release.</summary>
        private static void Drag(Transform handle, Vector2 delta)
        {
            // Fails with the handle's name if it is hidden or has no collider, since no real touch
            // could reach such an object.
            Assert.True(handle.gameObject.activeInHierarchy && handle.GetComponent<Collider>() != null, handle.name + " can't be dragged");
            // Press, drag and release go in this order; the slider's value is saved only on the
            // release.
            handle.gameObject.SendMessage("OnPress", true);
            handle.gameObject.SendMessage("OnDrag", delta);
            handle.gameObject.SendMessage("OnPress", false);
        }

        /// <summary>Taps the page's input box, then types the text into it.</summary>
        private static void Type(Component page, string input, string text)
        {
            // Tapping first gives the box focus as a player would, before its value is set
            // directly.
            TownSession.Press(page, input);
            page.transform.Find(input).GetComponent<UIInput>().value = text;
        }

        [Fact]
        public void OptionMenuSavesSettingsAndSendsTheSerialCodeAndTheReport()
        {
            EnterTown("optioner");
            OptionMainMenu menu = OpenOptions();

            // Camera assist switched and saved; the volume dragged down and saved when the thumb is let go.
            bool autoTarget = AvatarHelper.Instance.IsLookNextMob;
            Click(menu.CameraAutoTargetBtn);
            Assert.Equal(!autoTarget, AvatarHelper.Instance.IsLookNextMob);
            // The preference follows the new state: if the assist started on, the click turns it
            // off and 0 is stored.
            Assert.Equal(autoTarget ? 0 : 1, PlayerPrefs.GetInt("IsCameraAutoTarget"));
            Assert.Equal(!autoTarget, menu.CameraAutoTargetBtn.transform.Find("ON").gameObject.activeSelf);
            UISlider bgm = menu.BGM.GetComponentInChildren<UISlider>();
            Assert.Equal(1f, bgm.value);
            // From the full value 1, this drag left leaves 0.25, a drop of 0.75.
            Drag(bgm.thumb, new Vector2(-225, 0));
            Assert.Equal(0.25f, bgm.value);
            Assert.Equal(0.25f, PlayerPrefs.GetFloat("BGMVolumn"));
            // The voice slider's release plays the player's test voice (its weapon's Skill_0, the first of four).
            Drag(menu.Voice.GetComponentInChildren<UISlider>().thumb, new Vector2(-225, 0));
            Assert.Equal("AO_Male_02_Skill_0_01", MainPlayerInfoComponent.Current.GetComponent<VoiceController>().CurrentPlay);

            // The serial code page converts the kana typed in its box and sends them; the answer is shown.
            Server.Status.AddSerial(CodeTable.Instance.Conversion("きゃあいう"));
            Click(menu.SerialCodeBtn);
            OptionSerial serial = Page<OptionSerial>("SerialNumber");
            // The placeholder shows before anything is typed.
            Assert.Equal("Tap to enter", serial.transform.Find("Input/Label625").GetComponent<UILabel>().text);
            Type(serial, "Input", "きゃあいう");
            Click(serial.transform.Find("DecisionButton"));
            Assert.Equal("The serial code was accepted.", UIWarningInfo.Instance.DialogueLabel.text);
            // The warning is dismissed before the next step, so it can't catch the following
            // clicks.
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");
            Click(serial.transform.Find("PrePageButton"));

            // Others -> FAQ -> GM report: an invalid address is refused by the form, a whole one sent.
            Click(menu.OthersBtn);
            Assert.True(menu.OthersPage.activeSelf);
            Click(menu.OthersPageBtns[0]);
            OptionFAQ faq = Page<OptionFAQ>("FAQ");
            Assert.Equal("Frequently Asked Questions", faq.transform.Find("FAQ_TITLELabel").GetComponent<UILabel>().text);
            Assert.Equal("Contact us", faq.transform.Find("DecisionButton/FAQ_CONTACTLabel").GetComponent<UILabel>().text);
            Click(faq.transform.Find("DecisionButton"));
            OptionGMReport report = Page<OptionGMReport>("GMReport");
            Assert.Equal("optioner", report.transform.Find("PlayerName").GetComponent<UILabel>().text);
            TownSession.Press(report, "Popup List");
            UIPopupList category = report.transform.Find("Popup List").GetComponent<UIPopupList>();
            // The value is set directly instead of picking an entry; the label must then show the
            // entry's text.
            category.value = "743";
            Assert.Equal("Account", category.textLabel.text);
            Type(report, "Input1", "me@example");
            Type(report, "Input3", "I cannot log in.");
            Click(report.transform.Find("Checkbutton"));
            Click(report.transform.Find("Sendbutton"));
            Assert.Equal("The e-mail address is not valid.", UIWarningInfo.Instance.DialogueLabel.text);
            Assert.Empty(Server.Status.Reports);
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");
            // Only the address is typed again; the message from before stays, and the send clears
            // it afterwards.
            Type(report, "Input1", "me@example.com");
            Click(report.transform.Find("Sendbutton"));
            Assert.Equal("Thank you for your report.", UIWarningInfo.Instance.DialogueLabel.text);
            Assert.Equal(ReportServiceCategory.Account, Server.Status.Reports[0].Category);
            Assert.Equal(string.Empty, report.transform.Find("Input3").GetComponent<UIInput>().value);

            // The form's rules page lists its lines.
            Click(report.transform.Find("Infobutton"));
            OptionAnnouncement rules = Page<OptionAnnouncement>("AnnouncementCommonPage");
            Assert.Equal(3, rules.transform.Find("Table").childCount);
            Assert.Equal("Write what happened and when, and the e-mail address to answer to.", rules.transform.Find("Table").GetChild(0).GetComponent<UILabel>().text);
            // Exceptions and missing audio are gathered by the session over the whole test.
            Assert.Empty(LoggedExceptions);
            Assert.Empty(MissingAudio);
        }

        [Fact]
        public void BackToCharactersLeavesTheTownAndTheOptionsOpenAgainOnReentry()
        {
            EnterTown("returner");
            // The options' "Back to characters" and its OK.
            ReturnToRoleScreen();
            EnterWithRole("returner");
            LoadTownMap();
            // Reaching the menu again shows the town UI was rebuilt after leaving and re-entering.
            Assert.NotNull(OpenOptions());
        }

        [Fact]
        public void SwitchChannelListsTheChannelsMovesThePlayerAndCancelCloses()
        {
            PlayerInfo before = EnterTown("switcher");
            Click(OpenOptions().SwitchChannelBtn);
            UIChangeServer picker = Page<UIChangeServer>("UIChangeServer");
            Transform server = picker.Server.Table.transform.Find(ConfigManager.AppName);
            Assert.Equal("Light", server.Find("Value").GetComponent<UILabel>().text);
            // The picker lists the channels as toggles named by number, in table order.
            Assert.Equal(new[] { "0", "1", "2" }, System.Array.ConvertAll(picker.Channel.Table.GetComponentsInChildren<UIToggle>(), t => t.name));
            Assert.Equal("CH 0", picker.CurrentDisplayer.ValueLabel.text);

            // A channel tapped, its confirm's OK: the player is sent to the town again on that channel.
            Click(picker.Channel.Table.transform.Find("1"));
            Message2ButtonManager confirm = Page<Message2ButtonManager>("DoubleButtonInfo");
            Assert.Equal("Move to " + ConfigManager.AppName + " CH 1?", confirm.Message.text);
            TownSession.Press(confirm, "OKButton");
            // A channel change brings a new main player object, so the wait is for one that
            // differs from the first, within a limit of 900.
            Assert.True(FrameLoop.RunUntil(() => Services.View.MainPlayer != null && Services.View.MainPlayer != before, 900));
            LoadTownMap();
            // The flow index matches the channel picked, 1.
            Assert.Equal(1, MainUIMediator.Instance.FlowIndex);

            Click(OpenOptions().SwitchChannelBtn);
            picker = Page<UIChangeServer>("UIChangeServer");
            Assert.Equal("CH 1", picker.CurrentDisplayer.ValueLabel.text);
            // Reopened, the picker marks the current channel's toggle.
            Assert.True(picker.Channel.Table.transform.Find("1").GetComponent<UIToggle>().value);
            Click(picker.ButtonCancel);
            // Cancel removes the picker's clone entirely, not just hides it.
            Assert.Null(GameObject.Find("UI Root/UIChangeServer(Clone)"));
        }

        [Fact]
        public void NewsOpensItsWebViewAndItsCloseButtonClosesIt()
        {
            EnterTown("reader");
            // The news opens from the skill controller's toggle rather than the option menu.
            TownSession.Press(UIRootUISkillController.Instance, "WebViewToggle");
            WebViewController view = Page<WebViewController>("WebViewController");
            WebViewObject web = view.GetComponent<WebViewObject>();
            Assert.True(web.visibility);

            TownSession.Press(view, "CloseButton");
            Assert.False(web.visibility);
            // Closing the web view leaves the main camera active.
            Assert.True(view.MainCamera.gameObject.activeSelf);
        }
    }
}
