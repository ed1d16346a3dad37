// The town scene 40000007 as its scene file would hold it: the world camera, and under the UI root
// the keyboard input and the HUD (UIRootUISkillController with the skill and item bars, the weapon
// button, the news toggle and the main page's buttons; the chat box, the whisper chat panel, the emote panel and the top bar). Its controller, ClassroomController, sits in the boot scene's SceneControllers;
// the input hub and the audio objects (WB_Audio) sit in the boot scene too, kept across scenes.
using Fabric;
using OBDATEC;
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.WB;
using Zenlebex.WB.ClientMain;

namespace Player
{
    public static partial class GameScenes
    {
        public const string Town = "40000007";

        /// <summary>
        /// What the boot scene holds for the scenes after login: the input hub, and WB_Audio
        /// (Fabric's managers with the audio events, the Music/Sound/Voice groups,
        /// AudioPrefabController and BGMScript), made before the scene controllers so that their
        /// Start finds the audio controller.
        /// </summary>
        private static void BootInputAndAudio(GameObject root)
        {
            Child(root, "UserInputManager").AddComponent<UserInputManager>();
            GameObject audio = Child(root, "WB_Audio");
            audio.AddComponent<FabricManager>();
            audio.AddComponent<EventManager>()._eventList.AddRange(GamePrefabs.AudioEvents);
            foreach (AudioPrefabController.AudioType group in new[] { AudioPrefabController.AudioType.Music, AudioPrefabController.AudioType.Sound, AudioPrefabController.AudioType.Voice })
            {
                Child(audio, group.ToString()).AddComponent<Fabric.Component>();
            }
            audio.AddComponent<AudioPrefabController>();
            audio.AddComponent<BGMScript>();
        }

        private static void BuildTown()
        {
            GameObject world = Root("Main Camera");
            world.tag = "MainCamera";
            int uiLayer = LayerMask.NameToLayer("UI");
            world.AddComponent<Camera>().cullingMask = ~(1 << uiLayer);

            GameObject uiRoot = Root("UI Root");
            uiRoot.layer = uiLayer;
            uiRoot.AddComponent<UIRoot>();
            Camera uiCamera = Child(uiRoot, "Camera").AddComponent<Camera>();
            uiCamera.cullingMask = 1 << uiLayer;
            uiCamera.gameObject.AddComponent<UICamera>();

            uiRoot.AddComponent<KeybroadController>();
            uiRoot.AddComponent<UIRootUtility>();
            GameObject weapon = Child(uiRoot, "BtnWeapon");
            WeaponStateController weaponState = weapon.AddComponent<WeaponStateController>();
            weaponState.Icon = weapon.AddComponent<UISprite>();
            GamePrefabs.Tappable(weapon, weaponState, "OnChangeStateClicked");
            // The news toggle: its UIToggle turns the web view on.
            GameObject news = Child(uiRoot, "WebViewToggle");
            news.AddComponent<BoxCollider>();
            WebViewToggle webView = news.AddComponent<WebViewToggle>();
            news.AddComponent<UIToggle>().onChange.Add(new EventDelegate(webView, "TurnOnWebView"));
            Script(uiRoot, "OBDATEC.UIRootUISkillController",
                "_actionUI", SkillBar(uiRoot, "ActionUI"),
                "_itemUI", ItemBar(uiRoot),
                "_uirootMainPageButtons", Child(uiRoot, "MainPageButtons").AddComponent<UIObjMainPageButtons>(),
                "_weaponState", weaponState, "_webView", webView);
            GamePrefabs.AddBattleChat(uiRoot);
            GamePrefabs.AddChatList(uiRoot);
            GamePrefabs.AddEmotePanel(uiRoot);
            TopBar(uiRoot);
            // The world map panel (blank), which opening the main menu from the top bar hides.
            Child(uiRoot, "WorldMap").AddComponent<UIWorldMap>();
            BuildTownPlaces(uiRoot);
            GamePrefabs.AddTaskNpc();
            GamePrefabs.AddMissionEntries(uiRoot);
        }

        /// <summary>
        /// The HUD's top bar (UIRootTopInfomation): the mail, event and social buttons, the mail
        /// and event badges, the money, diamond and AP counts with the diamond and AP plus
        /// buttons, the daily quest page's launch button and the walking sign; each button's click calls its handler.
        /// </summary>
        private static void TopBar(GameObject uiRoot)
        {
            GameObject bar = Child(uiRoot, "TopInfomation");
            GameObject mailNew = Child(bar, "MailNew");
            UIButton launch = GamePrefabs.Button(bar, "KatuyakuButton");
            launch.gameObject.SetActive(false);
            KatuyakuUILaunchButton katuyaku = launch.gameObject.AddComponent<KatuyakuUILaunchButton>();
            katuyaku.IncomingNotice = Child(launch.gameObject, "IncomingNotice");
            katuyaku.EnableKatuyakuOperation = true;
            launch.onClick.Add(new EventDelegate(katuyaku, "ShowKatuyakuPage"));
            launch.gameObject.SetActive(true);
            UIButton mail = GamePrefabs.Button(bar, "BtnMail");
            UIButton events = GamePrefabs.Button(bar, "BtnEvent");
            UIButton social = GamePrefabs.Button(bar, "BtnSocial");
            GameObject diamond = Child(bar, "Diamond");
            UIButton diamondPlus = GamePrefabs.Button(diamond, "BtnPlus");
            GameObject ap = Child(bar, "AP");
            UIButton apPlus = GamePrefabs.Button(ap, "BtnPlus");
            MonoBehaviour top = (MonoBehaviour)Script(bar, "OBDATEC.UIRootTopInfomation",
                "_mailButtonObject", mail.gameObject,
                "_mailNewObject", mailNew,
                "_mailNewLabel", mailNew.AddComponent<UILabel>(),
                "_katuyakuButtonObject", launch.gameObject,
                "_eventButtonObject", events.gameObject,
                "_eventNewSightSymbol", Child(bar, "EventNew"),
                "_socialButtonObject", social.gameObject,
                "_cpobject", Child(bar, "CP"),
                "_cplabel", Child(bar, "CPLabel").AddComponent<UILabel>(),
                "_diamondObject", diamond,
                "_diamondLabel", Child(bar, "DiamondLabel").AddComponent<UILabel>(),
                "_apobject", ap,
                "_aplabel", Child(bar, "APLabel").AddComponent<UILabel>(), "_aptimeLabel", Child(bar, "APTime").AddComponent<UILabel>());
            // The walking sign (AutoGuidePlay): its play object shows while the player walks to a target.
            GameObject guide = Child(bar, "AutoGuidePlay");
            Script(guide, "OBDATEC.AutoGuidePlay", "_playObject", Child(guide, "Play"));
            mail.onClick.Add(new EventDelegate(top, "OnClickMailButton"));
            events.onClick.Add(new EventDelegate(top, "OnClickEventButton"));
            social.onClick.Add(new EventDelegate(top, "OnClickSocialButton"));
            diamondPlus.onClick.Add(new EventDelegate(top, "OnDiamondPlus"));
            apPlus.onClick.Add(new EventDelegate(top, "OnClickAPPlus"));
        }

        /// <summary>A bar of the HUD: UISkills finds its buttons by name; each click calls its handler.</summary>
        private static UISkills SkillBar(GameObject uiRoot, string name)
        {
            GameObject bar = Child(uiRoot, name);
            bar.AddComponent<UIWidget>();
            UISkills skills = bar.AddComponent<UISkills>();
            string[] buttons = { "BtnAttack", "ClickAttackButton", "BtnInteractive", "ClickInteractiveBtn", "BtnHide", "ClickHideButton", "BtnSaviorOn", "ClickSGButton", "BtnMainUI", "ClickOpenMainUI" };
            for (int i = 0; i < buttons.Length; i += 2)
            {
                GamePrefabs.Button(bar, buttons[i], skills, buttons[i + 1]);
            }
            return skills;
        }
    }
}
