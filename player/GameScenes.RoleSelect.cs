// The role-select scene 40000001 as its scene file would hold it: the role screen (UICreateController)
// with every object its code finds by name or child index, its inspector references, the buttons wired
// to its handlers, the tutorial prompt and the character stage (WBSkinMeshCombineContainer) under the
// main camera. The screen starts disabled: LoginController switches it on once the role list is in.
using OBDATEC;
using UnityEngine;
using Zenlebex.Framework;

namespace Player
{
    public static partial class GameScenes
    {
        public const string RoleSlotPrefab = "ResourcesAB/CreateUI/CharacterBtn";
        public const string NewRoleSlotPrefab = "ResourcesAB/CreateUI/NewCharacterBtn";
        public const string AddSlotPrefab = "ResourcesAB/CreateUI/AddSlotBtn";

        /// <summary>
        /// The boot scene's AvatarHelper values: the base parts of each gender, the skeletons (in
        /// game: female, male; on the create screen: female, male), the first weapon of each weapon
        /// kind (IDs 6009KLLL: K the kind, LLL the level) and the five skin colours.
        /// </summary>
        private static object[] AvatarHelperFields(GameObject root)
        {
            return new object[]
            {
                "FemaleHair", GamePrefabs.FemaleHair, "FemaleHead", GamePrefabs.FemaleHead,
                "FemaleBodyUpper", GamePrefabs.FemaleBodyUpper, "FemaleBodyLower", GamePrefabs.FemaleBodyLower,
                "MaleHair", GamePrefabs.MaleHair, "MaleHead", GamePrefabs.MaleHead,
                "MaleBodyUpper", GamePrefabs.MaleBodyUpper, "MaleBodyLower", GamePrefabs.MaleBodyLower,
                "Bones", new[] { CreateSkeleton(root, "Bones_F"), CreateSkeleton(root, "Bones_M"), CreateSkeleton(root, "CreateBones_F"), CreateSkeleton(root, "CreateBones_M") },
                "InitWeaponIndex", new[] { 60090001, 60091001, 60092001, 60093001, 60094001 },
                "SkinColors", new[] { new Color(1f, 0.9f, 0.8f), new Color(0.95f, 0.8f, 0.7f), new Color(0.9f, 0.75f, 0.6f), new Color(0.8f, 0.6f, 0.45f), new Color(0.6f, 0.45f, 0.3f) },
            };
        }

        /// <summary>
        /// A skeleton with the animator of its motions (the create screen's poses; in game, walking
        /// and the weapon) and the body physics moves (a Rigidbody), with which the own player's
        /// collider (the one its camera controller requires) meets the world's triggers.
        /// </summary>
        private static GameObject CreateSkeleton(GameObject parent, string name)
        {
            GameObject bones = Skeleton(parent, name);
            bones.AddComponent<Animator>();
            bones.AddComponent<Rigidbody>();
            return bones;
        }

        private static void BuildRoleSelect()
        {
            GameObject stage = Root("Main Camera");
            stage.tag = "MainCamera";
            stage.AddComponent<Camera>();
            WBSkinMeshCombineContainer container = Child(Root("CharacterStage"), "Container").AddComponent<WBSkinMeshCombineContainer>();
            container.GameObjectToCombine = new GameObject[6];
            container.EmotionIDs = new int[0];
            container.EffectPrefab = new string[0];

            GameObject uiRoot = Root("UI Root");
            uiRoot.AddComponent<UIRoot>();
            GameObject uiCamera = Child(uiRoot, "Camera");
            uiCamera.AddComponent<Camera>();
            uiCamera.AddComponent<UICamera>();

            GameObject panel = Child(uiRoot, "CreateUI");
            GameObject screen = Child(panel, "UICreateController");
            UICreateController ui = screen.AddComponent<UICreateController>();
            ui.enabled = false;
            ui.Container = container;
            Child(panel, "FadeOut").AddComponent<UIPanel>();

            GameObject anchor = Child(panel, ui.Root);
            GameObject background = Child(anchor, "00bot_bk");
            GameObject bottom = Child(anchor, "02bot_bt");
            GameObject role = Step(anchor, "01role");
            GameObject deleteInfo = Child(anchor, "01deleteInfo");
            GameObject gender = Step(anchor, "02gender");
            GameObject career = Step(anchor, "03career");
            GameObject face = Step(anchor, "04face");
            GameObject hair = Step(anchor, "05hair");
            GameObject keyName = Step(anchor, "06keyname");
            GameObject confirmBottom = Child(anchor, "06bot_bt");
            GameObject confirm = Step(anchor, "07Confirm");
            Child(anchor, "Anchorbottom");
            GameObject roleInfo = Child(anchor, "Anchorbottomleft");
            GameObject[] progress = new GameObject[6];
            string[] progressNames = { "02Progress_01", "02Progress_bk", "03Progress_02", "04Progress_03", "05Progress_04", "06Progress_05" };
            for (int i = 0; i < progress.Length; i++)
            {
                progress[i] = Child(anchor, progressNames[i]);
            }

            // The step bar: Next (child 0, its fifth child the glow hidden while the name is checked)
            // and Prev, the way back to the slot list; the confirm bar: create and back.
            GameObject next = Button(bottom, "NextButton", ui, "ClickNext");
            foreach (string part in new[] { "Background", "Label", "Icon", "Arrow", "Glow" })
            {
                Child(next, part);
            }
            GameObject prev = Button(bottom, "PrevButton", ui, "ClickPrev");
            ui.ReturnPrevBtn = prev;
            ui.MoveButton = new[]
            {
                next.GetComponent<UIButton>(), prev.GetComponent<UIButton>(),
                Button(confirmBottom, "CreateButton", ui, "ClickNext").GetComponent<UIButton>(),
                Button(confirmBottom, "BackButton", ui, "ClickPrev").GetComponent<UIButton>(),
            };

            // The slot list: the slots in the grid and the start button; the delete button beside it.
            ui.CharacterGrid = Child(role, "CharacterGrid").AddComponent<UIGrid>();
            Button(role, "StartButton", ui, "ClickStartBtn");
            ui.CharacterBtn = Resources.AddPrefab(RoleSlotPrefab, slot =>
            {
                SlotButton(slot, "createUI_role_ic01");
                Child(slot, "Name").AddComponent<UILabel>();
                Child(slot, "LV").AddComponent<UILabel>();
                Child(slot, "Toggle").AddComponent<UISprite>();
            });
            ui.NewCharacterBtn = Resources.AddPrefab(NewRoleSlotPrefab, slot => SlotButton(slot, "createUI_role_new"));
            ui.AddSlotBtn = Resources.AddPrefab(AddSlotPrefab, slot => SlotButton(slot, "createUI_role_add"));
            Button(deleteInfo, "DeleteButton", ui, "ClickDelChatacterBtn");

            GameObject deleteChecked = Child(panel, "DeleteCheckedWindow");
            ui.DeleteCheckedWindow = deleteChecked;
            ui.DeleteCheckedWindowInfo = Child(deleteChecked, "Info").AddComponent<UILabel>();
            Button(deleteChecked, "OKButton", ui, "ClickDelChatacterBtn");
            Button(deleteChecked, "CancelButton", ui, "ClickCancelDeleteCharacterBtn");
            GameObject deleteNotify = Child(panel, "DeleteNotifyWindow");
            ui.DeleteNotifyWindow = deleteNotify;
            ui.DeleteNotifyWindowInfo = Child(deleteNotify, "Info").AddComponent<UILabel>();
            ui.DeleteNotifyBtnInfo = Child(Button(deleteNotify, "OKButton", ui, "ClickDelChatacterBtn"), "Label").AddComponent<UILabel>();

            // Gender: a button each, with its highlight.
            ui.MaleBtnTog = Child(Button(gender, "MaleButton", ui, "ClickMaleBtn"), "Toggle");
            ui.FemaleBtnTog = Child(Button(gender, "FemaleButton", ui, "ClickFemaleBtn"), "Toggle");

            // Career: the two weapon lists that fold out of their career button, the weapons in
            // WeaponTaggle order (short, long, great sword, staff, stick) and their highlights.
            GameObject warrior = Button(career, "WarriorButton", ui, "ClickFightBtn");
            GameObject mage = Button(career, "MageButton", ui, "ClickMagiBtn");
            ui.WarriorBtn = FoldOut(warrior);
            ui.MageBtn = FoldOut(mage);
            ui.CareerTitle = FoldOut(Child(career, "Title"));
            ui.CareerPanel = Child(career, "CareerPanel").AddComponent<SpringPanel>();
            ui.WarriorBtnTog = Child(warrior, "Toggle");
            ui.MageBtnTog = Child(mage, "Toggle");
            ui.ConfirmBtnTog = Child(career, "ConfirmToggle");
            ui.WeaponTaggle = new[]
            {
                Child(Button(warrior, "ShortSword", ui, "ClickShortSword"), "Toggle"),
                Child(Button(warrior, "LongSword", ui, "ClickLongSword"), "Toggle"),
                Child(Button(warrior, "GreatSword", ui, "ClickGreatSword"), "Toggle"),
                Child(Button(mage, "Staff", ui, "ClickStaff"), "Toggle"),
                Child(Button(mage, "Stick", ui, "ClickStick"), "Toggle"),
            };
            ui.TextDesc = new[]
            {
                Description(face), Description(hair), Description(warrior), Description(mage),
            };

            // Face: next face, the skin colours (checkbox and button each) and their strength.
            Button(face, "FaceButton", ui, "ClickChangeFaceBtn");
            ui.SkinCheckbox = new UIToggle[5];
            for (int i = 0; i < ui.SkinCheckbox.Length; i++)
            {
                GameObject skin = Button(face, "Skin" + (i + 1), ui, "ClickChangeSkinColor" + (i + 1) + "Btn");
                ui.SkinCheckbox[i] = skin.AddComponent<UIToggle>();
            }
            ui.SkinIntensity = Child(face, "SkinIntensity").AddComponent<UIScrollBar>();
            ui.SkinIntensity.onChange.Add(new EventDelegate(ui, "ClickChangeSkinIntensity"));

            Button(hair, "HairButton", ui, "ClickChangeHair");

            // Name: the box the name is typed in and the label that shows it.
            ui.InputName = Child(keyName, "InputName").AddComponent<UIInput>();
            ui.LabelName = Child(ui.InputName.gameObject, "Label").AddComponent<UILabel>();
            ui.InputName.onChange.Add(new EventDelegate(ui, "ChangeInputName"));

            // Confirm: title rows, then under child 3 the gender, career, weapon and name rows,
            // each its caption and value label.
            Child(confirm, "Title");
            Child(confirm, "Frame");
            Child(confirm, "Character");
            GameObject rows = Child(confirm, "Rows");
            foreach (string row in new[] { "Gender", "Career", "Weapon", "Name" })
            {
                GameObject line = Child(rows, row);
                Child(line, "Caption").AddComponent<UILabel>();
                Child(line, "Value").AddComponent<UILabel>();
            }

            // The chosen role's gender, career and weapon (child 0/0/i/1 of the info panel).
            GameObject infoRows = Child(Child(roleInfo, "Panel"), "Rows");
            foreach (string row in new[] { "Gender", "Career", "Weapon" })
            {
                GameObject line = Child(infoRows, row);
                Child(line, "Caption").AddComponent<UILabel>();
                Child(line, "Value").AddComponent<UILabel>();
            }

            // PlayTweenerList in UIMoveTweenIndex order. The steps' tweens end in the screen's
            // handlers: a step's leaving tween (group 2) in OnTweenFinish, its entering one (group 1)
            // in MoveDone.
            GameObject tweens = Child(screen, "Tweens");
            ui.PlayTweenerList = new[]
            {
                StepTween(tweens, role, ui), PlayTween(tweens, Child(role, "Label")),
                StepTween(tweens, gender, ui), StepTween(tweens, career, ui), StepTween(tweens, face, ui),
                StepTween(tweens, hair, ui), StepTween(tweens, keyName, ui), StepTween(tweens, confirm, ui),
                PlayTween(tweens, background), PlayTween(tweens, progress[0]), PlayTween(tweens, progress[1]),
                PlayTween(tweens, progress[2]), PlayTween(tweens, progress[3]), PlayTween(tweens, progress[4]),
                PlayTween(tweens, progress[5]),
            };

            ui.TutorialCheckPage = TutorialPrompt(panel);
        }

        /// <summary>The yes/no prompt asking whether to play the tutorial.</summary>
        private static LoginCheckPage TutorialPrompt(GameObject parent)
        {
            GameObject go = Child(parent, "TutorialCheckPage");
            LoginCheckPage page = go.AddComponent<LoginCheckPage>();
            page.Title = Child(go, "Title").AddComponent<UILabel>();
            page.Info = Child(go, "Info").AddComponent<UILabel>();
            GameObject ok = Child(go, "OKButton");
            ok.AddComponent<BoxCollider>();
            page.LoginOKBtnController = ok.AddComponent<LoginOKBtnController>();
            page.LoginOKBtnController.Button = ok.AddComponent<UIButton>();
            page.LoginOKBtnController.EnableSprite = Child(ok, "Enable").AddComponent<UISprite>();
            page.LoginOKBtnController.Label = Child(ok, "Label").AddComponent<UILabel>();
            GameObject cancel = Child(go, "CancelButton");
            cancel.AddComponent<BoxCollider>();
            page.LoginCancelBtnController = cancel.AddComponent<LoginCancelBtnController>();
            page.LoginCancelBtnController.Button = cancel.AddComponent<UIButton>();
            page.LoginCancelBtnController.EnableSprite = Child(cancel, "Enable").AddComponent<UISprite>();
            page.LoginCancelBtnController.Label = Child(cancel, "Label").AddComponent<UILabel>();
            return page;
        }

        /// <summary>A step page: its fade (TweenAlpha) replays each time it is shown.</summary>
        private static GameObject Step(GameObject parent, string name)
        {
            GameObject go = Child(parent, name);
            go.AddComponent<TweenAlpha>().duration = 0.2f;
            return go;
        }

        private static GameObject Button(GameObject parent, string name, MonoBehaviour handler, string method)
        {
            GameObject go = GamePrefabs.Button(parent, name, handler, method).gameObject;
            go.AddComponent<UISprite>();
            return go;
        }

        private static void SlotButton(GameObject slot, string icon)
        {
            slot.AddComponent<BoxCollider>();
            slot.AddComponent<UIButton>();
            UISprite sprite = Child(slot, "Icon").AddComponent<UISprite>();
            sprite.spriteName = icon;
            sprite.enabled = false;
        }

        private static UILabelLocalize Description(GameObject parent)
        {
            GameObject go = Child(parent, "Description");
            go.AddComponent<UILabel>();
            return go.AddComponent<UILabelLocalize>();
        }

        /// <summary>A list that folds out (group 0 forward) and in again (played back).</summary>
        private static UIPlayTween FoldOut(GameObject target)
        {
            UIPlayTween play = target.AddComponent<UIPlayTween>();
            play.tweenTarget = target;
            play.trigger = AnimationOrTween.Trigger.OnActivate;
            play.playDirection = AnimationOrTween.Direction.Toggle;
            target.AddComponent<TweenScale>().duration = 0.2f;
            return play;
        }

        private static UIPlayTween PlayTween(GameObject holder, GameObject target)
        {
            UIPlayTween play = holder.AddComponent<UIPlayTween>();
            play.tweenTarget = target;
            play.resetOnPlay = true;
            play.trigger = AnimationOrTween.Trigger.OnActivate;
            return play;
        }

        private static UIPlayTween StepTween(GameObject holder, GameObject step, UICreateController ui)
        {
            TweenPosition enter = step.AddComponent<TweenPosition>();
            enter.tweenGroup = 1;
            enter.duration = 0.3f;
            enter.enabled = false;
            enter.onFinished.Add(new EventDelegate(ui, "MoveDone"));
            TweenPosition leave = step.AddComponent<TweenPosition>();
            leave.tweenGroup = 2;
            leave.duration = 0.3f;
            leave.enabled = false;
            leave.onFinished.Add(new EventDelegate(ui, "OnTweenFinish"));
            return PlayTween(holder, step);
        }
    }
}
