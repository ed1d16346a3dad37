// The tutorial prefabs as their prefab files would hold them: the tutorial's EventController with
// its steps in order (the camera-turn lesson, then the zoom lesson, each opening with a drama), the
// prologue the role screen plays before a role enters the tutorial, and the step window
// (UIStepInfo) that the lessons show after their drama.
using OBDATEC;
using UnityEngine;

namespace Player
{
    public static partial class GamePrefabs
    {
        public const string TutorialEventController = "ResourcesAB/Tutorial/EventController";
        public const string TutorialPrologue = "ResourcesAB/Tutorial/Prologue";
        public const string StepInfo = "ResourcesAB/CommonUINew/UIStepInfo";

        /// <summary>The drama group the lessons open with (the one group the drama table has).</summary>
        public const int TutorialDrama = 1;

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

            // Step 0, turning the camera: a drama, the step window, then turn left and back right.
            EventStep changeStep = Child(root, "Step_ViewChange").AddComponent<EventStep>();
            GameObject changePage = Child(changeStep.gameObject, "ViewChangePage");
            Child(changePage, "glow_Sprite").AddComponent<UISprite>();
            Child(changePage, "glow_SpriteBack").AddComponent<UISprite>();
            ViewChangePage change = changePage.AddComponent<ViewChangePage>();
            change.DramaID = TutorialDrama;
            change.UILeft = Child(changePage, "Left").AddComponent<UISprite>();
            change.UIRight = Child(changePage, "Right").AddComponent<UISprite>();
            changeStep.BaseEventPage = change;

            // Step 1, zooming: a drama, the step window, then zoom out and back in.
            EventStep zoomStep = Child(root, "Step_ViewZoom").AddComponent<EventStep>();
            GameObject zoomPage = Child(zoomStep.gameObject, "ViewZoomPage");
            Child(zoomPage, "glow_Sprite").AddComponent<UISprite>();
            ViewZoomPage zoom = zoomPage.AddComponent<ViewZoomPage>();
            zoom.DramaID = TutorialDrama;
            zoom.UIZoomIN = Child(zoomPage, "ZoomIn").AddComponent<UISprite>();
            zoom.UIZoomOUT = Child(zoomPage, "ZoomOut").AddComponent<UISprite>();
            zoomStep.BaseEventPage = zoom;

            EventController controller = root.AddComponent<EventController>();
            controller.EventList = new BaseStep[] { changeStep, zoomStep };
        }
    }
}
