using System.Collections.Generic;
using OBDATEC;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;

namespace Game.Tests
{
    /// <summary>
    /// The GM button and the debug command window in the town's HUD: the button shown to a GM
    /// account (its level comes before the town loads), a command typed in the window goes to the
    /// game-server stand-in and its answer comes back to the window.
    /// </summary>
    [Collection("Tables")]
    public class GmWindowTests : TownSession
    {
        public GmWindowTests()
            : base("gm-window-test")
        {
        }

        /// <summary>The town HUD's GM button with its command window (a button made for each command set).</summary>
        private static GmCMDBtnController GmButton()
        {
            return GameObject.Find("UI Root").transform.Find("GmCMDBtn").GetComponent<GmCMDBtnController>();
        }

        [Fact]
        public void AGmRunsACommandSetFromTheGmWindowAndACommandFromTheDebugWindow()
        {
            Server.Menus.GmLevels["operator"] = 1;
            Server.Menus.CommandSets["daily"] = new[] { "dailyquest 1 2" };
            EnterTown("operator");
            List<string> shown = new List<string>();
            MainPlayerInfoComponent.Current.AddDisplayMessageEvent(shown.Add);

            // The GM button opens its window, which lists the command sets the server offers the
            // GM; a set's button runs it on the server, whose answer is shown, and closes the window.
            GmCMDBtnController gmButton = GmButton();
            Assert.True(gmButton.gameObject.activeSelf);
            TownSession.Tap(gmButton.gameObject);
            Assert.True(gmButton.CMDWindowController.gameObject.activeSelf);
            GmCMDWindowBtnController[] sets = gmButton.CMDWindowController.Grid.GetComponentsInChildren<GmCMDWindowBtnController>();
            Assert.Equal(new[] { "daily" }, System.Array.ConvertAll(sets, set => set.NameLabel.text));
            Click(sets[0]);
            Assert.Equal(new[] { "task 1: 2/3" }, shown.ToArray());
            Assert.False(gmButton.CMDWindowController.gameObject.activeSelf);

            // F12 opens the debug window the HUD's controller made from its prefab and joins it to
            // the main player.
            DebugCMDWindowController debug = Object.FindObjectOfType<DebugCMDWindowController>();
            Assert.False(debug.Debug.activeSelf);
            Input.PressKey(KeyCode.F12);
            Input.ReleaseKey(KeyCode.F12);
            FrameLoop.RunFrames(2);
            Assert.True(debug.Debug.activeSelf);

            // A line typed in its input (tapped) is sent with Enter; the window lists it and the answer.
            UIInput input = debug.Debug.GetComponentInChildren<UIInput>();
            TownSession.TypeAndEnter(input, "dailyquest 1 1");
            Assert.Equal("task 1: 3/3", shown[1]);
            Assert.Equal("[CMD]:dailyquest 1 1\n[Recv]:task 1: 3/3", debug.Debug.GetComponentInChildren<UITextList>().textLabel.text);
            Assert.Equal(string.Empty, input.value);
        }

        [Fact]
        public void AChatLineThatIsAGmCommandChangesNothingForAPlayerWithoutAGmLevel()
        {
            EnterTown("chatter");
            ChatList chat = GameObject.Find("UI Root/ChatList").GetComponent<ChatList>();
            Click(chat.transform.Find("NormalButton"));
            TownSession.TypeAndEnter(chat.InputText, "raidpoint 500");
            Assert.Equal(0, MainUIMediator.Instance.RaidPoint);
        }

        [Fact]
        public void APlayerWithoutAGmLevelHasNoGmButton()
        {
            EnterTown("player");
            Assert.False(AvatarHelper.Instance.GmLevel);
            Assert.False(GmButton().gameObject.activeSelf);
        }
    }
}
