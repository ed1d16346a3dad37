using System.Reflection;
using GameServerStandIn;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using Player;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;

namespace Game.Tests
{
    /// <summary>
    /// The tutorial: a new role is sent into it from the role screen, and in the town the tutorial's
    /// EventController runs its lessons in order until the server keeps it finished.
    /// </summary>
    [Collection("Tables")]
    public class TutorialTests : TownSession
    {
        public TutorialTests()
            : base("tutorial-test")
        {
        }

        /// <summary>
        /// Sets the build flavour IsMarketVersion (Resources/Config.xml says true: market builds skip
        /// the tutorial) and returns the one it replaces.
        /// </summary>
        private static string SetMarketVersion(string value)
        {
            ConfigData config = (ConfigData)typeof(ConfigManager).GetProperty("Config", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            string old = config.ConfigInfo.IsMarketVersion;
            config.ConfigInfo.IsMarketVersion = value;
            return old;
        }

        /// <summary>
        /// Logs in with a build that is not a market build (the login reads the configuration
        /// again, so the flavour is set after it); the role screen makes the role, an account new
        /// to the tutorial is sent into it, the prologue plays (two taps) and the role enters the
        /// town, whose UIRootUtility starts the tutorial. The first lesson is played: turn the
        /// camera one way, back the other way, and on. Returns the flavour replaced (put back
        /// at once if this fails).
        /// </summary>
        private string EnterTutorialAndTurnTheCamera(string account)
        {
            LogIn(account, "pw");
            string market = SetMarketVersion("false");
            try
            {
                RoleTaps taps = new RoleTaps(account);
                PrologueController prologue = null;
                Assert.True(FrameLoop.RunUntil(() =>
                {
                    taps.Step();
                    return (prologue = Object.FindObjectOfType<PrologueController>()) != null;
                }, 3000));
                Press(prologue, "SkipButton");
                Press(prologue, "SkipButton");
                string town = GameServer.TownSceneID.ToString();
                Assert.True(FrameLoop.RunUntil(() => SceneManager.NextSceneName == town || SceneManager.Instance.CurrentSceneName == town, 900));
                LoadTownMap();
                Assert.Equal((int)GuidePlotState.InBeginTutorial1, AvatarHelper.Instance.OnTutorial);
                Assert.NotEqual(Const.TUTORIALFINISHSTATE, Server.FindAccount(account).PlayingRole.TutorialState);

                ViewChangePage change = PlayLessonDrama<ViewChangePage>(Localization.Get("90000506-2"));
                Assert.Equal(0, Object.FindObjectOfType<EventController>().Progress);
                Assert.True(change.UILeft.gameObject.activeSelf);
                Hold(KeyCode.Keypad6, () => change.UIRight.gameObject.activeSelf);
                Hold(KeyCode.Keypad4, () => change.UILeft.gameObject.activeSelf);
                Hold(KeyCode.Keypad4, () => !change.gameObject.activeSelf);
                return market;
            }
            catch
            {
                SetMarketVersion(market);
                throw;
            }
        }

        /// <summary>A lesson opens with its drama: its line is typed whole before the drama ends, then tapped through.</summary>
        private static void TapThroughDrama()
        {
            Assert.True(FrameLoop.RunUntil(() => DramaManager.Instance.State != DramaManager.DramaState.Idle, 600));
            DramaDialogue dialogue = null;
            Assert.True(FrameLoop.RunUntil(() => DramaManager.Instance.State == DramaManager.DramaState.Idle
                || ((dialogue = DramaTests.FindDialogue()) != null && dialogue.Arrow.activeInHierarchy), 600));
            Assert.NotEqual(DramaManager.DramaState.Idle, DramaManager.Instance.State);
            Assert.Equal(dialogue.Content, dialogue.DialogueLabel.text);
            for (int taps = 0; taps < 20 && DramaManager.Instance.State != DramaManager.DramaState.Idle; taps++)
            {
                DramaManager.Instance.DramaTrigger.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                FrameLoop.RunFrames(10);
            }
            Assert.Equal(DramaManager.DramaState.Idle, DramaManager.Instance.State);
        }

        /// <summary>
        /// The lesson's drama tapped through, the step window follows; its button starts the
        /// lesson's task.
        /// </summary>
        private static T PlayLessonDrama<T>(string windowText) where T : BaseEventPage
        {
            TapThroughDrama();
            UIStepInfo stepInfo = null;
            Assert.True(FrameLoop.RunUntil(() => (stepInfo = Object.FindObjectOfType<UIStepInfo>()) != null
                && stepInfo.DialogueLabel != null && stepInfo.DialogueLabel.text == windowText, 300));
            Assert.Equal("OK", stepInfo.BtnLabel.text);
            Press(stepInfo, "DecisionButton");
            return Object.FindObjectOfType<T>();
        }

        /// <summary>The player holds the key down until the condition holds (at most ten seconds), then lets go.</summary>
        private static void Hold(KeyCode key, System.Func<bool> until)
        {
            Input.PressKey(key);
            Assert.True(FrameLoop.RunUntil(until, 600));
            Input.ReleaseKey(key);
            FrameLoop.RunFrames(2);
        }

        /// <summary>The player taps the skill button, a tap a second, until the condition holds.</summary>
        private static void UseSkillUntil(UISprite skillIcon, System.Func<bool> until)
        {
            for (int taps = 0; taps < 60 && !until(); taps++)
            {
                TownSession.Tap(skillIcon.gameObject);
                FrameLoop.RunFrames(2, 1f);
            }
            Assert.True(until());
        }

        [Fact]
        public void ANewRoleIsSentIntoTheTutorialWhoseLessonsRunInOrderUntilTheServerKeepsItFinished()
        {
            string market = EnterTutorialAndTurnTheCamera("tutee");
            try
            {
                WBAvatarData role = Server.FindAccount("tutee").PlayingRole;
                EventController controller = Object.FindObjectOfType<EventController>();

                // Lesson 1, after the success animation: zoom out, back in, and on.
                ViewZoomPage zoom = PlayLessonDrama<ViewZoomPage>(Localization.Get("90000508-2"));
                Assert.Equal(1, controller.Progress);
                Assert.Equal(1, AvatarHelper.Instance.TutorialStep);
                Hold(KeyCode.KeypadPlus, () => zoom.UIZoomIN.gameObject.activeSelf);
                Hold(KeyCode.KeypadMinus, () => zoom.UIZoomOUT.gameObject.activeSelf);
                Hold(KeyCode.KeypadMinus, () => !zoom.gameObject.activeSelf);

                // Lesson 2: walk into the circle the page places.
                TapThroughDrama();
                MoveTarget circle = null;
                Assert.True(FrameLoop.RunUntil(() => (circle = Object.FindObjectOfType<MoveTarget>()) != null, 300));
                Assert.Equal(2, controller.Progress);
                Transform body = MainPlayerInfoComponent.Current.transform;
                Input.SetAxis("Vertical", 1f);
                Assert.True(FrameLoop.RunUntil(() => Vector3.Distance(body.position, circle.transform.position) < 1f, 900));
                Input.SetAxis("Vertical", 0f);

                // Lesson 3: the student the server brought at the tutorial's start is marked; the
                // player walks up to it and talks.
                DialogPage dialog = PlayLessonDrama<DialogPage>(Localization.Get("90000513-2"));
                Assert.Equal(3, controller.Progress);
                Input.SetAxis("Vertical", 1f);
                Assert.True(FrameLoop.RunUntil(() => AvatarHelper.Instance.UIInteractiveTrigger, 900));
                Input.SetAxis("Vertical", 0f);
                Click(UIRootUISkillController.Instance.ActionUI.transform.Find("BtnInteractive"));
                Assert.False(dialog.gameObject.activeSelf);

                // Lesson 4: the server brings the mob to attack; the player attacks it (Space)
                // until the hits have filled the savior gauge.
                TapThroughDrama();
                AttackPage attack = Object.FindObjectOfType<AttackPage>();
                Assert.Equal(4, controller.Progress);
                Assert.True(FrameLoop.RunUntil(() =>
                {
                    Input.PressKey(KeyCode.Space);
                    FrameLoop.RunFrames(1);
                    Input.ReleaseKey(KeyCode.Space);
                    return !attack.gameObject.activeSelf;
                }, 300));
                Assert.Equal(100, Tutorial.Savior[role]);

                // Lesson 5: dodge with the HUD's hide button.
                AvoidPage avoid = PlayLessonDrama<AvoidPage>(Localization.Get("90000520-2"));
                Assert.Equal(5, controller.Progress);
                Click(UIRootUISkillController.Instance.ActionUI.transform.Find("BtnHide"));
                Assert.True(FrameLoop.RunUntil(() => !avoid.gameObject.activeSelf, 120));

                // Lesson 6: the tutorial's skill button casts the class's skill at the mob.
                SkillPage skill = PlayLessonDrama<SkillPage>(Localization.Get("90000523-2"));
                Assert.Equal(6, controller.Progress);
                FrameLoop.RunFrames(5);
                Assert.True(skill.SkillIcon.gameObject.activeInHierarchy);
                Click(skill.SkillIcon);
                Assert.True(FrameLoop.RunUntil(() => !skill.gameObject.activeSelf, 120));

                // Lesson 7: the savior button first, then the skill until the mob is down.
                SaviorPage savior = PlayLessonDrama<SaviorPage>(Localization.Get("90000527-2"));
                Assert.Equal(7, controller.Progress);
                Click(UIRootUISkillController.Instance.ActionUI.transform.Find("BtnSaviorOn"));
                UseSkillUntil(skill.SkillIcon, () => !savior.gameObject.activeSelf);

                // Lesson 8: the server brings the last mob; the skill brings it down (the button
                // hides for the success animation), and then the closing drama ends the tutorial.
                KillPage kill = PlayLessonDrama<KillPage>(Localization.Get("90000531-2"));
                Assert.Equal(8, controller.Progress);
                Assert.True(skill.SkillIcon.gameObject.activeInHierarchy);
                UseSkillUntil(skill.SkillIcon, () => !skill.SkillIcon.gameObject.activeSelf);
                TapThroughDrama();

                // Lesson 9: the tutorial's gacha, a free draw through the mall command; skipped to
                // the prize, its decision button leads to the closing drama.
                Assert.True(FrameLoop.RunUntil(() => DramaTests.FindDialogue() != null
                    && DramaTests.FindDialogue().DialogueLabel.text.StartsWith("One more thing"), 300));
                TapThroughDrama();
                Assert.Equal(9, controller.Progress);
                GachaAnimationScript draw = null;
                Assert.True(FrameLoop.RunUntil(() => (draw = Object.FindObjectOfType<GachaAnimationScript>()) != null, 300));
                FrameLoop.RunFrames(15);
                Press(draw, "Skip");
                GachaUIRewardScript prize = null;
                Assert.True(FrameLoop.RunUntil(() => (prize = Object.FindObjectOfType<GachaUIRewardScript>()) != null && prize.gameObject.activeInHierarchy, 300));
                FrameLoop.RunFrames(15);
                Assert.Equal(Localization.Get("N20000001"), prize.GachaItemList[0].transform.Find("Item_Label").GetComponent<UILabel>().text);
                Press(prize, "Decision");
                TapThroughDrama();
                FrameLoop.RunFrames(5);

                Assert.Equal((int)GuidePlotState.Finished, AvatarHelper.Instance.OnTutorial);
                Assert.False(controller.gameObject.activeSelf);
                Assert.Equal(Const.TUTORIALFINISHSTATE, role.TutorialState);
                Assert.True(Server.FindAccount("tutee").IsDoneTutorial);
                Assert.Equal(MissionStateIndex.TutorialCompleteQuest, Tutorial.Steps[role]);
                // The connection drops: the game logs in again into the town, the tutorial kept
                // finished, and the player's model is built anew without an error.
                Services.Disconnect(null);
                FrameLoop.RunFrames(30);
                Assert.True(Services.IsConnected());
                LoadTownMap();
                Assert.Empty(LoggedExceptions);
            }
            finally
            {
                SetMarketVersion(market);
            }
        }

        [Fact]
        public void ARoleWhoseConnectionDropsMidLessonGoesOnFromThatLessonAndZoomingInFirstDoesNotCountAsZoomingOut()
        {
            string market = EnterTutorialAndTurnTheCamera("returner");
            try
            {
                ViewZoomPage zoom = PlayLessonDrama<ViewZoomPage>(Localization.Get("90000508-2"));

                // The connection drops in the zoom lesson: the game logs in again into the town,
                // where the lesson goes on; the camera lesson is not played again.
                Services.Disconnect(null);
                FrameLoop.RunFrames(30);
                Assert.True(Services.IsConnected());
                LoadTownMap();
                EventController controller = Object.FindObjectOfType<EventController>();
                Assert.Equal(1, controller.Progress);
                Assert.True(zoom.gameObject.activeSelf);
                Assert.Null(Object.FindObjectOfType<ViewChangePage>());

                // Zooming in counts only down to -7, so ten steps out after it are not yet enough.
                Input.PressKey(KeyCode.KeypadMinus);
                FrameLoop.RunFrames(20);
                Input.ReleaseKey(KeyCode.KeypadMinus);
                Input.PressKey(KeyCode.KeypadPlus);
                FrameLoop.RunFrames(10);
                Assert.False(zoom.UIZoomIN.gameObject.activeSelf);
                Assert.True(FrameLoop.RunUntil(() => zoom.UIZoomIN.gameObject.activeSelf, 10));
                Input.ReleaseKey(KeyCode.KeypadPlus);
                Hold(KeyCode.KeypadMinus, () => !zoom.gameObject.activeSelf);

                // The walking lesson follows; the server still keeps the role in the tutorial.
                TapThroughDrama();
                Assert.True(FrameLoop.RunUntil(() => Object.FindObjectOfType<MoveTarget>() != null, 300));
                Assert.Equal(2, controller.Progress);
                Assert.Equal(MissionStateIndex.TutorialAcceptQuest, Tutorial.Steps[Server.FindAccount("returner").PlayingRole]);
            }
            finally
            {
                SetMarketVersion(market);
            }
        }

        [Fact]
        public void AnAccountThatHasDoneTheTutorialIsAskedAndNoEntersWithItFinished()
        {
            EnterTown("skipper");
            Server.FindAccount("skipper").IsDoneTutorial = true;
            ReturnToRoleScreen();
            string market = SetMarketVersion("false");
            try
            {
                // The next new role is asked whether to play the tutorial; the player says no.
                RoleTaps taps = new RoleTaps("second");
                LoginCheckPage prompt = AvatarHelper.Instance.UICreate.TutorialCheckPage;
                Assert.True(FrameLoop.RunUntil(() =>
                {
                    taps.Step();
                    return prompt.gameObject.activeInHierarchy;
                }, 3000));
                TownSession.Tap(prompt.LoginCancelBtnController.gameObject);
                string town = GameServer.TownSceneID.ToString();
                Assert.True(FrameLoop.RunUntil(() => SceneManager.NextSceneName == town || SceneManager.Instance.CurrentSceneName == town, 900));

                Assert.Null(Object.FindObjectOfType<PrologueController>());
                Assert.Equal((int)GuidePlotState.Finished, AvatarHelper.Instance.OnTutorial);
                Assert.Equal(Const.TUTORIALFINISHSTATE, Server.FindAccount("skipper").PlayingRole.TutorialState);
                Assert.Equal("second", Server.FindAccount("skipper").PlayingRole.Name);
            }
            finally
            {
                SetMarketVersion(market);
            }
        }
    }
}
