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
    /// The tutorial of a new role: from the town it was entered in, through the tutorial's
    /// EventController and its steps, to the server keeping it finished.
    /// </summary>
    [Collection("Tables")]
    public class TutorialTests : TownSession
    {
        public TutorialTests()
            : base("tutorial-test")
        {
        }

        private static void Click(GameObject button)
        {
            button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            FrameLoop.RunFrames(1);
        }

        [Fact]
        public void ANewRolesTutorialRunsItsStepsInOrderAndTheServerKeepsItFinished()
        {
            PlayerInfo player = EnterTown("tutee");
            WBAvatarData role = Server.FindAccount("tutee").PlayingRole;
            Assert.NotEqual(Const.TUTORIALFINISHSTATE, role.TutorialState);

            // The role screen's prompt answered "play the tutorial" (UICreateController.OnTutorialLogin),
            // then the town's UIRootUtility, its preloading over, starts the tutorial.
            AvatarHelper.Instance.OnTutorial = (int)GuidePlotState.InBeginTutorial1;
            AvatarHelper.Instance.TutorialStep = 0;
            EventRegister.Instance.TriggerStart(EventRegister.EventState.Tutorial);

            PrologueController prologue = null;
            Assert.True(FrameLoop.RunUntil(() => (prologue = Object.FindObjectOfType<PrologueController>()) != null, 300));
            EventController controller = Object.FindObjectOfType<EventController>();
            Assert.Equal(0, controller.Progress);
            // Step 0, the prologue: two taps on it (its OnSkipClick) play it out.
            prologue.OnSkipClick();
            prologue.OnSkipClick();

            // Step 1, the zoom lesson: it opens with its drama; tapped through, the step window follows.
            Assert.True(FrameLoop.RunUntil(() => DramaManager.Instance.State != DramaManager.DramaState.Idle, 600));
            Assert.Equal(1, controller.Progress);
            while (DramaManager.Instance.State != DramaManager.DramaState.Idle)
            {
                Click(DramaManager.Instance.DramaTrigger.gameObject);
                FrameLoop.RunFrames(10);
            }
            UIStepInfo stepInfo = null;
            Assert.True(FrameLoop.RunUntil(() => (stepInfo = Object.FindObjectOfType<UIStepInfo>()) != null
                && stepInfo.DialogueLabel != null && stepInfo.DialogueLabel.text.Length > 0, 300));
            Assert.Equal("90000508-2", stepInfo.DialogueLabel.text);
            Assert.Equal("OK", stepInfo.BtnLabel.text);
            stepInfo.OnClicked();

            // Zoom out, back in, and once more: the lesson and with it the tutorial ends.
            ViewZoomPage zoom = Object.FindObjectOfType<ViewZoomPage>();
            Assert.True(zoom.UIZoomOUT.gameObject.activeSelf);
            UserInputManager.Instance.CameraMediator.Zoom = 7f;
            Assert.True(zoom.UIZoomIN.gameObject.activeSelf);
            UserInputManager.Instance.CameraMediator.Zoom = -7f;
            UserInputManager.Instance.CameraMediator.Zoom = -1f;
            FrameLoop.RunFrames(15);

            Assert.Equal((int)GuidePlotState.Finished, AvatarHelper.Instance.OnTutorial);
            Assert.False(controller.gameObject.activeSelf);
            Assert.Equal(Const.TUTORIALFINISHSTATE, role.TutorialState);
        }
    }
}
