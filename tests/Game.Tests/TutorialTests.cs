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

        /// <summary>
        /// The role screen's prompt answered "play the tutorial" (UICreateController.OnTutorialLogin
        /// sets the state; the saved step comes from the role), then the town's UIRootUtility, its
        /// preloading over, starts the tutorial.
        /// </summary>
        private static EventController StartTutorial(int savedStep)
        {
            AvatarHelper.Instance.OnTutorial = (int)GuidePlotState.InBeginTutorial1;
            AvatarHelper.Instance.TutorialStep = savedStep;
            EventRegister.Instance.TriggerStart(EventRegister.EventState.Tutorial);
            FrameLoop.RunFrames(1);
            return Object.FindObjectOfType<EventController>();
        }

        /// <summary>
        /// The zoom lesson opens with its drama; tapped through, the step window follows, and its
        /// button starts the lesson's task.
        /// </summary>
        private static ViewZoomPage PlayZoomLessonDrama()
        {
            Assert.True(FrameLoop.RunUntil(() => DramaManager.Instance.State != DramaManager.DramaState.Idle, 600));
            while (DramaManager.Instance.State != DramaManager.DramaState.Idle)
            {
                DramaManager.Instance.DramaTrigger.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                FrameLoop.RunFrames(10);
            }
            UIStepInfo stepInfo = null;
            Assert.True(FrameLoop.RunUntil(() => (stepInfo = Object.FindObjectOfType<UIStepInfo>()) != null
                && stepInfo.DialogueLabel != null && stepInfo.DialogueLabel.text.Length > 0, 300));
            Assert.Equal("90000508-2", stepInfo.DialogueLabel.text);
            Assert.Equal("OK", stepInfo.BtnLabel.text);
            stepInfo.OnClicked();

            ViewZoomPage zoom = Object.FindObjectOfType<ViewZoomPage>();
            Assert.True(zoom.UIZoomOUT.gameObject.activeSelf);
            return zoom;
        }

        [Fact]
        public void ANewRolesTutorialRunsItsStepsInOrderAndTheServerKeepsItFinished()
        {
            EnterTown("tutee");
            WBAvatarData role = Server.FindAccount("tutee").PlayingRole;
            Assert.NotEqual(Const.TUTORIALFINISHSTATE, role.TutorialState);
            EventController controller = StartTutorial(0);

            // Step 0, the prologue: two taps on it (its OnSkipClick) play it out.
            PrologueController prologue = null;
            Assert.True(FrameLoop.RunUntil(() => (prologue = Object.FindObjectOfType<PrologueController>()) != null, 300));
            Assert.Equal(0, controller.Progress);
            prologue.OnSkipClick();
            prologue.OnSkipClick();

            // Step 1, the zoom lesson.
            ViewZoomPage zoom = PlayZoomLessonDrama();
            Assert.Equal(1, controller.Progress);
            Assert.Equal(1, AvatarHelper.Instance.TutorialStep);

            // Zoom out, back in, and once more: the lesson and with it the tutorial ends.
            UserInputManager.Instance.CameraMediator.Zoom = 7f;
            Assert.True(zoom.UIZoomIN.gameObject.activeSelf);
            UserInputManager.Instance.CameraMediator.Zoom = -7f;
            UserInputManager.Instance.CameraMediator.Zoom = -1f;
            FrameLoop.RunFrames(15);

            Assert.Equal((int)GuidePlotState.Finished, AvatarHelper.Instance.OnTutorial);
            Assert.False(controller.gameObject.activeSelf);
            Assert.Equal(Const.TUTORIALFINISHSTATE, role.TutorialState);
            Assert.True(Server.FindAccount("tutee").IsDoneTutorial);
        }

        [Fact]
        public void TheTutorialResumesAtTheSavedStepAndZoomingInFirstDoesNotCountAsZoomingOut()
        {
            EnterTown("returner");
            EventController controller = StartTutorial(1);

            // The prologue is not played again: the zoom lesson's drama opens the tutorial.
            ViewZoomPage zoom = PlayZoomLessonDrama();
            Assert.Null(Object.FindObjectOfType<PrologueController>());
            Assert.Equal(1, controller.Progress);

            // Zooming in counts only down to -7, so a zoom out of 7 after it is not yet enough.
            UserInputManager.Instance.CameraMediator.Zoom = -20f;
            UserInputManager.Instance.CameraMediator.Zoom = 7f;
            Assert.False(zoom.UIZoomIN.gameObject.activeSelf);
            UserInputManager.Instance.CameraMediator.Zoom = 7f;
            Assert.True(zoom.UIZoomIN.gameObject.activeSelf);
            Assert.NotEqual(Const.TUTORIALFINISHSTATE, Server.FindAccount("returner").PlayingRole.TutorialState);
        }
    }
}
