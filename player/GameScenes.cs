// The scenes of the game as its scene files would hold them (no scene files ship with the scripts):
// the objects, their components and the inspector values. Shared by the start and the tests.
// Each scene is built inactive, its values set, then switched on, so that Awake sees the values as
// it does in the engine. Scripts not in the build yet are looked up by name and, when missing,
// reported as the engine reports a missing script.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Zenlebex.Framework;

namespace Player
{
    public static partial class GameScenes
    {
        public const string Boot = "Boot";
        public const string Logo = "LogoPlayer";
        public const string Loading = "Loading";
        public const string Login = "40000000";
        public const string RoleSelect = "40000001";

        private static readonly List<GameObject> _roots = new List<GameObject>();

        /// <summary>Adds the scenes to the build settings; the first is the one the game starts in.</summary>
        public static void Register()
        {
            FrameLoop.AddScene(Boot, () => Build(BuildBoot));
            FrameLoop.AddScene(Logo, () => Build(BuildLogo));
            FrameLoop.AddScene(Loading, () => Build(BuildLoading));
            FrameLoop.AddScene(Login, () => Build(BuildLogin));
            FrameLoop.AddScene(RoleSelect, () => Build(BuildRoleSelect));
            FrameLoop.AddScene(Town, () => { Build(BuildTown); NpcBars(); });
            FrameLoop.AddScene(BattleMap, () => Build(BuildBattleMap));
            FrameLoop.AddScene(RaidMap, () => Build(BuildBattleMap));
            GamePrefabs.Register();
        }

        /// <summary>
        /// The first scene: GameSystem with its controllers and the managers, all under the one root
        /// that GameSystem keeps across scene loads.
        /// </summary>
        private static void BuildBoot()
        {
            GameObject root = Root("GameSystem");
            BootInputAndAudio(root);

            GameObject controllers = Child(root, "SceneControllers");
            LogoPlayer_Controller logoController = controllers.AddComponent<LogoPlayer_Controller>();
            LoginController loginController = controllers.AddComponent<LoginController>();
            ClassroomController classroomController = controllers.AddComponent<ClassroomController>();

            GameSystem gameSystem = root.AddComponent<GameSystem>();
            gameSystem.NextSceneController = "LogoPlayer_Controller";
            gameSystem.NextSceneName = Logo;
            gameSystem.LoadingScene = string.Empty;
            gameSystem.PreloadData = new string[0];
            gameSystem.SceneControllers = new BaseSceneController[] { logoController, loginController, classroomController };
            GamePrefabs.AddAvatarManager(root);

            Child(root, "SceneManager").AddComponent<SceneManager>();
            Child(root, "ResourceManager").AddComponent<OBDATEC.ResourceManager>();
            Script(Child(root, "NetworkManager"), "Zenlebex.Framework.NetworkManager");
            Script(Child(root, "UnitySpawner"), "OBDATEC.UnitySpawner");

            SceneSwitcher switcher = Child(root, "SceneSwitcher").AddComponent<SceneSwitcher>();
            switcher.NextSceneController = "LoginController";
            switcher.NextSceneName = RoleSelect;
            switcher.LoadingScene = Loading;

            Script(Child(root, "AvatarHelper"), "AvatarHelper", AvatarHelperFields(root));
            Script(Child(root, "MetapsController"), "OBDATEC.MetapsController", "_metapsNameList", new string[0]);
            AddSceneController(gameSystem, Child(root, "BattleSceneController").AddComponent<BattleSceneController>());
        }

        /// <summary>The logo scene: one blank logo that fades in and out, then the login scene.</summary>
        private static void BuildLogo()
        {
            GameObject uiRoot = UIRootWithCamera();
            UITexture logo = Child(uiRoot, "Logo").AddComponent<UITexture>();

            LogoPlayer player = uiRoot.AddComponent<LogoPlayer>();
            player.LogoList = new List<UITexture> { logo };
            player.During = 1.5f;
            player.FadeTime = 0.5f;
            player.NextSceneController = "LoginController";
            player.NextSceneName = Login;
            player.LoadingSceneName = string.Empty;
        }

        /// <summary>The loading scene shown while a controller preloads the next scene.</summary>
        private static void BuildLoading()
        {
            GameObject uiRoot = UIRootWithCamera();
            LoadingPlayer loading = uiRoot.AddComponent<LoadingPlayer>();
            loading.ProgressBar = Child(uiRoot, "ProgressBar").AddComponent<UISlider>();
            loading.LoadingState = Child(uiRoot, "LoadingState").AddComponent<UILabel>();
            LoadingAniPlayer ani = Child(uiRoot, "NowLoading").AddComponent<LoadingAniPlayer>();
            GameObject dot = Child(ani.gameObject, "Dot");
            dot.AddComponent<UISprite>();
            dot.AddComponent<TweenAlpha>();
            dot.AddComponent<TweenScale>();
            ani.NextSceneLabel = ani.gameObject.AddComponent<UILabel>();
        }

        /// <summary>The login scene: ID and password boxes under Center/InputBox and the login button.</summary>
        private static void BuildLogin()
        {
            GameObject uiRoot = UIRootWithCamera();
            GameObject login = Child(uiRoot, "LoginUI");
            GameObject inputBox = Child(Child(login, "Center"), "InputBox");
            UIInput inputId = Child(inputBox, "InputID").AddComponent<UIInput>();
            UIInput inputPassword = Child(inputBox, "InputPassword").AddComponent<UIInput>();
            GameObject startButton = Child(login, "StartButton");
            startButton.AddComponent<BoxCollider>();
            UIButton button = startButton.AddComponent<UIButton>();

            Component controller = Script(login, "LoginUIController",
                "InputID", inputId, "InputPassword", inputPassword,
                "Background", Child(login, "Background").AddComponent<UISprite>(),
                "Logo", Child(login, "Logo").AddComponent<UISprite>(),
                "StartButton", startButton, "Animator", login.AddComponent<Animator>());
            if (controller != null)
            {
                button.onClick.Add(new EventDelegate((MonoBehaviour)controller, "OnLoginBtnClick"));
            }
        }

        // ---- building ----
        private static void Build(Action build)
        {
            _roots.Clear();
            build();
            foreach (GameObject root in _roots.ToArray())
            {
                root.SetActive(true);
            }
            _roots.Clear();
        }

        private static GameObject Root(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            _roots.Add(go);
            return go;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.layer = parent.layer;
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>An avatar skeleton as the spawner reads it: the model first, then Root with the weapon mount, and its shadow.</summary>
        private static GameObject Skeleton(GameObject parent, string name)
        {
            GameObject bones = Child(parent, name);
            Child(bones, "Model").AddComponent<SkinnedMeshRenderer>();
            Child(Child(bones, "Root"), "A_Weapon");
            Child(bones, "Shadow").AddComponent<ShadowCreator>();
            return bones;
        }

        private static GameObject UIRootWithCamera()
        {
            GameObject uiRoot = Root("UI Root");
            uiRoot.AddComponent<UIRoot>();
            GameObject camera = Child(uiRoot, "Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<UICamera>();
            return uiRoot;
        }

        /// <summary>Adds the game's script of that name with the given field values (name, value, ...).</summary>
        private static Component Script(GameObject go, string typeName, params object[] fields)
        {
            Type type = typeof(GameSystem).Assembly.GetType(typeName);
            if (type == null)
            {
                Debug.LogWarning("The referenced script (" + typeName + ") on this Behaviour (Game Object '" + go.name + "') is missing!");
                return null;
            }
            Component component = go.AddComponent(type);
            for (int i = 0; i < fields.Length; i += 2)
            {
                FieldInfo field = type.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                field.SetValue(component, fields[i + 1]);
            }
            return component;
        }
    }
}
