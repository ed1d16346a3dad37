// The tutorial prefabs as their prefab files would hold them: the tutorial's EventController with
// its steps in order (the prologue, then the camera-zoom lesson that opens with a drama), the
// prologue, and the step window (UIStepInfo) that the lessons show after their drama.
using OBDATEC;
using UnityEngine;

namespace Player
{
    public static partial class GamePrefabs
    {
        public const string TutorialEventController = "ResourcesAB/Tutorial/EventController";
        public const string TutorialPrologue = "ResourcesAB/Tutorial/Prologue";
        public const string StepInfo = "ResourcesAB/CommonUINew/UIStepInfo";

        /// <summary>The drama group the zoom lesson opens with (the one group the drama table has).</summary>
        public const int TutorialZoomDrama = 1;

        private static void RegisterTutorial()
        {
            Resources.AddPrefab(TutorialEventController, BuildTutorialEventController);
            Resources.AddPrefab(TutorialPrologue, root =>
            {
                PrologueController prologue = root.AddComponent<PrologueController>();
                prologue.AnimatorController = root.AddComponent<Animator>();
                prologue.DelayTime = 1f;
            });
            // The step window: its text under "Info", the button caption under "DecisionButton/Label".
            Resources.AddPrefab(StepInfo, root =>
            {
                root.AddComponent<UIStepInfo>();
                Child(root, "Info").AddComponent<UILabel>();
                Child(Child(root, "DecisionButton"), "Label").AddComponent<UILabel>();
            });
        }

        private static void BuildTutorialEventController(GameObject root)
        {
            Child(Child(root, "Title"), "Label").AddComponent<UILabel>();

            // Step 0: the prologue; its skip button stays hidden while the prologue plays.
            EventStep prologueStep = Child(root, "Step_Prologue").AddComponent<EventStep>();
            GameObject prologuePage = Child(prologueStep.gameObject, "EventSkipPage");
            GameObject skip = Child(prologuePage, "Skipbutton");
            EventSkipBtnController skipButton = skip.AddComponent<EventSkipBtnController>();
            skipButton.EnableSprite = Child(skip, "Enable").AddComponent<UISprite>();
            skipButton.Label = Child(skip, "Label").AddComponent<UILabel>();
            skip.AddComponent<BoxCollider>();
            skipButton.Button = skip.AddComponent<UIButton>();
            prologueStep.BaseEventPage = prologuePage.AddComponent<EventSkipPage>();

            // Step 1: the zoom lesson: a drama, the step window, then zoom out and back in.
            EventStep zoomStep = Child(root, "Step_ViewZoom").AddComponent<EventStep>();
            GameObject zoomPage = Child(zoomStep.gameObject, "ViewZoomPage");
            Child(zoomPage, "glow_Sprite").AddComponent<UISprite>();
            ViewZoomPage zoom = zoomPage.AddComponent<ViewZoomPage>();
            zoom.DramaID = TutorialZoomDrama;
            zoom.UIZoomIN = Child(zoomPage, "ZoomIn").AddComponent<UISprite>();
            zoom.UIZoomOUT = Child(zoomPage, "ZoomOut").AddComponent<UISprite>();
            zoomStep.BaseEventPage = zoom;

            EventController controller = root.AddComponent<EventController>();
            controller.EventList = new BaseStep[] { prologueStep, zoomStep };
        }
    }
}
