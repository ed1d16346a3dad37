// The drama prefabs as their prefab files would hold them: the drama stage (DramaManager) and the
// actors it loads from ResourcesAB/DramaActor/ (dialogue box, background, a standing character).
using OBDATEC;
using UnityEngine;

namespace Player
{
    public static partial class GamePrefabs
    {
        /// <summary>
        /// Path the drama stage's builder is registered under in RegisterDrama.
        /// </summary>
        public const string DramaManagerPath = "ResourcesAB/CommonUINew/DramaManager";
        /// <summary>
        /// Folder prefix with its trailing slash, so the actor names in RegisterDrama append
        /// straight onto it.
        /// </summary>
        public const string DramaActorPath = "ResourcesAB/DramaActor/";

        private static void RegisterDrama()
        {
            Resources.AddPrefab(DramaManagerPath, BuildDramaManager);
            Resources.AddPrefab(DramaActorPath + "DramaActor_Dialogue", BuildDramaDialogue);
            Resources.AddPrefab(DramaActorPath + "DramaActor_Background", BuildDramaBackground);
            // The only standing character registered here; BuildDramaCharacter names its face
            // sprites after the root's name.
            Resources.AddPrefab(DramaActorPath + "DramaActor_50000001", BuildDramaCharacter);
        }

        /// <summary>
        /// The drama stage: five pivots from left outside to right outside, the actor stage, the
        /// full-screen controller that takes the taps, and the skip button.
        /// </summary>
        private static void BuildDramaManager(GameObject root)
        {
            GameObject pivots = Child(root, "Pivots");
            string[] pivotNames = { "LeftOutside", "Left", "Center", "Right", "RightOutside" };
            Transform[] pivotTransforms = new Transform[pivotNames.Length];
            // Places the five pivots 450 apart at x = -900 + 450 * i, so LeftOutside is at -900,
            // Left at -450, Center at 0, Right at 450 and RightOutside at 900.
            for (int i = 0; i < pivotNames.Length; i++)
            {
                pivotTransforms[i] = Child(pivots, pivotNames[i]).transform;
                pivotTransforms[i].localPosition = new Vector3(-900 + 450 * i, 0, 0);
            }

            GameObject controller = Child(root, "Controller");
            // A 1280 by 720 widget with a box collider and an event trigger, so the controller can
            // take taps across the screen.
            controller.AddComponent<UIWidget>().SetDimensions(1280, 720);
            controller.AddComponent<BoxCollider>();
            controller.AddComponent<DramaController>();
            UIEventTrigger trigger = controller.AddComponent<UIEventTrigger>();
            // The controller and the skip button are built turned off, so neither takes input
            // until something turns it on.
            controller.SetActive(false);

            GameObject skip = Child(root, "SkipButton");
            skip.AddComponent<UISprite>().spriteName = "btn_skip";
            Collider skipCollider = skip.AddComponent<BoxCollider>();
            UIButton skipButton = skip.AddComponent<UIButton>();
            skip.SetActive(false);

            // The manager is added last, once every pivot, the controller and the skip parts exist
            // to be assigned to it.
            DramaManager manager = root.AddComponent<DramaManager>();
            manager.Pivots = pivotTransforms;
            manager.ActorStage = Child(root, "ActorStage").transform;
            manager.Controller = controller;
            manager.SkipButton = skipButton;
            manager.SkipCollider = skipCollider;
            manager.DramaTrigger = trigger;
            // Name of the sound the manager keeps for a tap.
            manager.ClickedSound = "S_UI_Yes";
        }

        /// <summary>The dialogue box: its frame and text, the name tag and the "next" arrow.</summary>
        private static void BuildDramaDialogue(GameObject root)
        {
            root.AddComponent<UIWidget>();
            DramaDialogue dialogue = root.AddComponent<DramaDialogue>();
            dialogue.ActorType = DramaActorType.Dialogue;
            dialogue.DialogueBackground = Child(root, "DialogueSprite").AddComponent<UISprite>();
            dialogue.DialogueLabel = Child(root, "DialogueLabel").AddComponent<UILabel>();
            dialogue.NameTag = Child(root, "NameTag");
            // The name background and name label sit under NameTag, so turning that one object off
            // hides the whole tag.
            dialogue.NameBackground = Child(dialogue.NameTag, "NameSprite").AddComponent<UISprite>();
            dialogue.NameLabel = Child(dialogue.NameTag, "NameLabel").AddComponent<UILabel>();
            dialogue.Arrow = Child(root, "Arrow");
            dialogue.Arrow.AddComponent<UISprite>().spriteName = "icon_next";
            // The "next" arrow starts hidden.
            dialogue.Arrow.SetActive(false);
            // The dialogue fades on its root, so the frame, text, tag and arrow fade together.
            Fades(dialogue, root);
        }

        /// <summary>A full-screen background texture that loads the texture it is given.</summary>
        private static void BuildDramaBackground(GameObject root)
        {
            GameObject image = Child(root, "Texture");
            UITexture texture = image.AddComponent<UITexture>();
            image.AddComponent<BackgroundLoader>();
            image.AddComponent<BackgroundResizer>();
            DramaBackground background = root.AddComponent<DramaBackground>();
            background.ActorType = DramaActorType.Background;
            background.Background = texture;
            // The anchor is on the root while the texture is on the Texture child.
            background.BackgroundAnchor = root.AddComponent<UIAnchor>();
            // Unlike the dialogue, the background fades its Texture child rather than its root.
            Fades(background, image);
        }

        /// <summary>A standing character with its plain face and one special expression.</summary>
        private static void BuildDramaCharacter(GameObject root)
        {
            UITexture body = root.AddComponent<UITexture>();
            body.SetDimensions(400, 700);
            DramaCharacter character = root.AddComponent<DramaCharacter>();
            character.ActorType = DramaActorType.Character;
            character.Character = body;
            EmotionType[] types = { EmotionType.Origin, EmotionType.Special1 };
            character.Emotions = new EmotionBehavior[types.Length];
            // Both tween arrays have one slot more than the emotion list. Slot 0 is the body and
            // slot i + 1 is emotion i, so with two emotions the slots are body, Origin and
            // Special1.
            character.TweenControllers = new UIPlayTween[types.Length + 1];
            character.AlphaTweeners = new TweenAlpha[types.Length + 1];
            character.TweenControllers[0] = DramaHelper.GetTweenController(root);
            character.AlphaTweeners[0] = DramaHelper.GetAlphaTweener(root, 0, 1, DramaFadeDuration);
            for (int i = 0; i < types.Length; i++)
            {
                GameObject face = Child(root, "Emotion_" + types[i]);
                EmotionBehavior emotion = face.AddComponent<EmotionBehavior>();
                emotion.Type = types[i];
                emotion.Sprite = face.AddComponent<UISprite>();
                // The sprite name is the root's name, an underscore and the emotion, so a root
                // named A gets A_Origin and A_Special1.
                emotion.Sprite.spriteName = root.name + "_" + types[i];
                emotion.TweenController = DramaHelper.GetTweenController(face);
                emotion.AlphaTweener = DramaHelper.GetAlphaTweener(face, 0, 1, DramaFadeDuration);
                character.Emotions[i] = emotion;
                character.TweenControllers[i + 1] = emotion.TweenController;
                character.AlphaTweeners[i + 1] = emotion.AlphaTweener;
                // Only the first emotion, Origin, starts shown; Special1 is built hidden.
                face.SetActive(i == 0);
            }
        }

        /// <summary>
        /// Fade time in seconds, used by every alpha tweener built in this file.
        /// </summary>
        private const float DramaFadeDuration = 0.2f;

        /// <summary>The fade in and out of a drama actor, on the image that fades.</summary>
        private static void Fades(BaseDramaActor actor, GameObject image)
        {
            // Each actor gets one-element tween arrays built on the given image, not on the
            // actor's own object.
            actor.AlphaTweeners = new TweenAlpha[] { DramaHelper.GetAlphaTweener(image, 0, 1, DramaFadeDuration) };
            actor.TweenControllers = new UIPlayTween[] { DramaHelper.GetTweenController(image) };
        }
    }
}
