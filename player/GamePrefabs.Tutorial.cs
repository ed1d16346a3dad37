// The tutorial prefabs as their prefab files would hold them: the tutorial's EventController with
// its lessons in order (turning and zooming the camera, walking, talking, attacking, dodging, a
// skill, the savior, a kill, the gacha), each lesson a step holding its page with the parts the page
// looks up and opening with its drama; the circle the walking lesson places, the student the talking
// lesson looks for, the prologue the role screen plays before a role enters the tutorial, and the
// step window (UIStepInfo) that the lessons show after their drama.
using OBDATEC;
using UnityEngine;

namespace Player
{
    public static partial class GamePrefabs
    {
        public const string TutorialEventController = "ResourcesAB/Tutorial/EventController";
        public const string TutorialPrologue = "ResourcesAB/Tutorial/Prologue";
        public const string TutorialMoveCircle = "ResourcesAB/Tutorial/TutorialMoveCircle";
        public const string StepInfo = "ResourcesAB/CommonUINew/UIStepInfo";
        public const string StudentModel = "ResourcesAB/Mob/50099976";

        private static void RegisterTutorial()
        {
            Resources.AddPrefab(TutorialEventController, BuildTutorialEventController);
            Resources.AddPrefab(TutorialPrologue, root =>
            {
                PrologueController prologue = root.AddComponent<PrologueController>();
                prologue.AnimatorController = root.AddComponent<Animator>();
                prologue.DelayTime = 1f;
                Button(root, "SkipButton", prologue, "OnSkipClick");
            });
            // The student the talking lesson looks for is made as a mob's model is.
            Resources.AddPrefab(StudentModel, BuildMobModel);
            Resources.AddPrefab(TutorialMoveCircle, root =>
            {
                root.AddComponent<BoxCollider>().isTrigger = true;
                root.AddComponent<MoveTarget>();
            });
            // The step window: its text under "Info", its button "DecisionButton" (the caption under
            // its "Label").
            Resources.AddPrefab(StepInfo, root =>
            {
                UIStepInfo stepInfo = root.AddComponent<UIStepInfo>();
                Child(root, "Info").AddComponent<UILabel>();
                Child(Button(root, "DecisionButton", stepInfo, "OnClicked").gameObject, "Label").AddComponent<UILabel>();
            });
        }

        private static void BuildTutorialEventController(GameObject root)
        {
            UILabel title = Child(Child(root, "Title"), "Label").AddComponent<UILabel>();

            // Turning the camera: a drama, the step window, then turn left and back right.
            ViewChangePage change = Lesson<ViewChangePage>(root, "Step_ViewChange", title, "glow_Sprite", "glow_SpriteBack");
            change.UILeft = Child(change.gameObject, "Left").AddComponent<UISprite>();
            change.UIRight = Child(change.gameObject, "Right").AddComponent<UISprite>();

            // Zooming: a drama, the step window, then zoom out and back in.
            ViewZoomPage zoom = Lesson<ViewZoomPage>(root, "Step_ViewZoom", title, "glow_Sprite");
            zoom.UIZoomIN = Child(zoom.gameObject, "ZoomIn").AddComponent<UISprite>();
            zoom.UIZoomOUT = Child(zoom.gameObject, "ZoomOut").AddComponent<UISprite>();

            // Walking into the circle the page places; talking to the marked student.
            MovePage move = Lesson<MovePage>(root, "Step_Move", title, "glow_Sprite");
            Bubble(move.gameObject, "DialogueBubble_02");
            DialogPage dialog = Lesson<DialogPage>(root, "Step_Dialog", title, "glow_Sprite");
            Bubble(dialog.gameObject, "DialogueBubble_02");

            // Attacking the mob the lesson brings until the savior gauge is full; dodging with the
            // hide button.
            AttackPage attack = Lesson<AttackPage>(root, "Step_Attack", title, "glow_Sprite");
            Bubble(attack.gameObject, "DialogueBubble_02");
            AvoidPage avoid = Lesson<AvoidPage>(root, "Step_Avoid", title, "glow_Sprite");
            Bubble(avoid.gameObject, "DialogueBubble_02");

            // The tutorial's skill button (hidden until a lesson shows it; the savior and kill
            // lessons use it too): its icon, rim and cool-down mask; the skill lesson's step is the
            // one the savior and kill lessons look up ("Step10").
            UISprite skillIcon = Child(root, "SkillIcon").AddComponent<UISprite>();
            skillIcon.gameObject.AddComponent<BoxCollider>();
            skillIcon.gameObject.AddComponent<CDButton>();
            Child(skillIcon.gameObject, "CDBG").AddComponent<UISprite>();
            Child(skillIcon.gameObject, "CDMask").AddComponent<UISprite>();
            skillIcon.gameObject.SetActive(false);
            SkillPage skill = Lesson<SkillPage>(root, "Step10", title, "glow_Sprite");
            Bubble(skill.gameObject, "DialogueBubble_02");
            skill.SkillIcon = skillIcon;

            // The savior: the savior button, then the skill, until the mob is gone; the kill.
            SaviorPage savior = Lesson<SaviorPage>(root, "Step_Savior", title, "glow_Sprite_01", "glow_Sprite_02");
            Bubble(savior.gameObject, "DialogueBubble_02");
            Bubble(savior.gameObject, "DialogueBubble_03");
            savior.SkillIcon = skillIcon;
            savior.SkillPage = skill;
            KillPage kill = Lesson<KillPage>(root, "Step_Kill", title);
            kill.SkillIcon = skillIcon;
            kill.SkillPage = skill;

            // The tutorial's gacha, a free draw, with its dramas before and after the draw.
            GachaPage gacha = Lesson<GachaPage>(root, "Step_Gacha", title);
            gacha.DramaID = 91200120;
            gacha.PostDramaID = 91200130;

            EventController controller = root.AddComponent<EventController>();
            controller.EventList = new BaseStep[] { Step(change), Step(zoom), Step(move), Step(dialog), Step(attack), Step(avoid), Step(skill), Step(savior), Step(kill), Step(gacha) };
        }

        /// <summary>A lesson's step (named for the lesson) holding its page, the page's title label and its glow sprites.</summary>
        private static T Lesson<T>(GameObject root, string stepName, UILabel title, params string[] glows) where T : BaseEventPage
        {
            EventStep step = Child(root, stepName).AddComponent<EventStep>();
            GameObject page = Child(step.gameObject, typeof(T).Name);
            foreach (string glow in glows)
            {
                Child(page, glow).AddComponent<UISprite>();
            }
            T lesson = page.AddComponent<T>();
            lesson.EventTitle = title;
            step.BaseEventPage = lesson;
            return lesson;
        }

        private static BaseStep Step(BaseEventPage page)
        {
            return page.transform.parent.GetComponent<EventStep>();
        }

        /// <summary>A speech bubble: the page finds its text under "Label".</summary>
        private static UILabel Bubble(GameObject page, string name)
        {
            return Child(Child(page, name), "Label").AddComponent<UILabel>();
        }
    }
}
