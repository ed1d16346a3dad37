/*
 * Drives a business menu opened for an NPC. It fills tag labels, the NPC portrait and buttons from
 * a MenuOption. On a click it loads the matching prefab and sends it the matching message.
 * Instance first creates an empty placeholder that loads the real menu prefab, and SelfCallback
 * moves the placeholder's option and queued voice onto the loaded controller, opens it and
 * destroys the placeholder. Opening blocks input, registers OnClose with UIStateRecorder and hides
 * the game menu. OnClose undoes these steps. A voice queued by Open or OnClose plays when OnFinish
 * runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework;
using UnityEngine;
using Zenlebex.Framework.Logging;
using TouchScript.Gestures.TransformGestures;
using OBDATEC;
using OBDATEC.ClientPlugin;

namespace Zenlebex.WB
{
    /// <summary>
    /// UIAllTaskMenuController is a general controller of business menu.
    /// it can set it`s content from NPC.
    /// It can be initialized by NPC GameObject.
    /// It can be oriented by waited voice.
    /// you can register it `s menu to its OnClick function.
    /// please use arguments in the Open function to initialize it.
    /// you can use OnClose() to close it.
    /// </summary>
    public class UIAllTaskMenuController : MonoBehaviour
    {
        /// <summary>
        /// his is an option to initialize UIAllMenuController.
        /// </summary>
        public MenuOption Option;

        /// <summary>
        /// One label per TagValue entry, matched by index.
        /// </summary>
        public UILabel[] MenuTag;
        /// <summary>
        /// Rebuilt in Start from the direct children, replacing any inspector value; SetAllVisible
        /// toggles these objects.
        /// </summary>
        public GameObject[] Element;
        /// <summary>
        /// On open, buttons past the number of ButtonLocalizes entries are hidden; ButtonNames
        /// needs an entry for every shown button.
        /// </summary>
        public GameObject[] MenuButton;
        public UIPlayTween PlayTween;
        public AbilityDisplayerPlus[] ButtonNames;
        /// <summary>
        /// True while a clicked prefab loads; other clicks are ignored until GameObjectCallback
        /// clears it.
        /// </summary>
        public bool IsLoadingObject;
        /// <summary>
        /// Read by InitPrefab and GameObjectCallback to pick the prefab and the message.
        /// </summary>
        public int ClickIndex;
        public UITexture NPC;
        public UITexture Background;
        /// <summary>
        /// True while the placeholder loads the real prefab; it stops Instance from making a second
        /// placeholder and stops Open from running.
        /// </summary>
        public static bool IsInitSelf = false;
        public static UIAllTaskMenuController Instance
        {
            get
            {
                // During the load, Instance returns the placeholder. Its Open stores the option
                // and returns early, and SelfCallback forwards the option.
                if (_instance == null && IsInitSelf == false)
                {
                    IsInitSelf = true;
                    GameObject go = new GameObject();
                    if (go != null)
                    {
                        _instance = go.AddComponent<UIAllTaskMenuController>();
                        _instance.InitSelf();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// argument is controller`s configure.
        /// </summary>
        public void Open(MenuOption option = null, OpenType openType = OpenType.BusinessMenu)
        {
            // A null option keeps the current one; a non-null one is copied with fresh arrays, so
            // later changes by the caller do not reach the menu.
            SetOption(option);
            Open(openType);
        }

        private static UIAllTaskMenuController _instance;
        /// <summary>
        /// Static, so the placeholder and the loaded controller share it.
        /// </summary>
        public static bool IsOpen;

        private EventDelegate _eventDelegate = new EventDelegate();
        private VoiceController _callerNpc;
        /// <summary>
        /// Voice to play on the calling NPC at the next OnFinish; PlayNpcVoice resets it after
        /// playing.
        /// </summary>
        private VoiceController.Voice _waitedVoice = VoiceController.Voice.None;

        public void Open(MenuToggle toggle)
        {
            SetOption(toggle);
            Open(OpenType.BusinessMenu);
            // Set even when Open returned early during loading, so SelfCallback can forward it.
            _waitedVoice = VoiceController.Voice.Greet;
        }

        /// <summary>
        /// Hides the menu only; the state record, game menu visibility, business menu state and
        /// queued voice are left as they are.
        /// </summary>
        public void OnCloseNotDisplayBattleUI()
        {
            IsOpen = false;
            PlayTween.Play(false);
        }

        public void OnClose()
        {
            PlayTween.Play(false);
            IsOpen = false;
            UIStateRecorder.Instance.Remove(gameObject.name);
            UserInputManager.Instance.UIEvent.UIVisiable((int)UIType.GameMenu, true, "UIAllTaskMenuController.OnClose");
            BusinessMenu.Close();
            // With IsOpen false, the next OnFinish hides every element and plays this goodbye.
            _waitedVoice = VoiceController.Voice.Bye;
        }

        public void OnFinish()
        {
            SetAllVisible(IsOpen);
            PlayNpcVoice();
        }

        public override string ToString()
        {
            return "UIAllTaskMenuController";
        }

        /// <summary>
        /// Public so SelfCallback can fill Element before the first Open instead of waiting for
        /// Unity to call it.
        /// </summary>
        public void Start()
        {
            Element = new GameObject[transform.childCount];
            for (int loopi = 0; loopi < transform.childCount; loopi++)
            {
                Element[loopi] = transform.GetChild(loopi).gameObject;
            }
        }
        public void OnClickButton1()
        {
            OnClick(0);
        }

        public void OnClickButton2()
        {
            OnClick(1);
        }

        public void OnClickButton3()
        {
            OnClick(2);
        }

        public void OnClickButton4()
        {
            OnClick(3);
        }

        public void OnClickButton5()
        {
            OnClick(4);
        }
        /// <summary>
        /// this function to register the menu prefab content 5 buttons.
        /// </summary>
        /// <param name="index"> index from MenuButton`s child</param>
        public void OnClick(int index)
        {
            // Ignores clicks while loading and indexes past PrefabName; with two prefab names,
            // index 2 does nothing.
            if (IsLoadingObject == false && Option.PrefabName.Length > index)
            {
                ClickIndex = index;
                StartCoroutine(InitPrefab());
            }
        }

        /// <summary>
        /// our UIAllTaskMenuController`s type.
        /// please note: BusinessMenu Type is using SelfTurnOnBlockingType = 50.
        /// </summary>
        public enum OpenType
        {
            BusinessMenu,
            UIMissionElement
        }

        /// <summary>
        /// a config for UIAllTaskMenuController.
        /// please use it with UIAllTaskMenuController`s Open.
        /// </summary>
        public class MenuOption
        {
            /// <summary>
            /// Localization keys for the tag labels, one per MenuTag entry.
            /// </summary>
            public string[] TagValue = new string[3] { "BU99998", "50099998", "NPCT99998" };
            public string NPCID;
            [Obsolete("Deprecated temply, reuse it if needed in the future")]
            public string Background;
            /// <summary>
            /// ButtonLocalizes, PrefabName and MessageName are parallel by button index: label key,
            /// prefab under ResourcesAB/CommonUINew, and message sent to it.
            /// </summary>
            public string[] ButtonLocalizes;
            public string[] PrefabName;
            public string[] MessageName;
            public MenuOption() { }
            /// <summary>
            /// this function is suplement for Unity`s clone.
            /// clone will not work well in this config as a class field.
            /// </summary>
            public MenuOption(MenuOption src)
            {
                // A null source leaves the defaults. Otherwise every array in src must be
                // non-null, since each one is cloned.
                if (src == null)
                {
                    return;
                }
                NPCID = src.NPCID;
                Background = src.Background;
                TagValue = (string[])src.TagValue.Clone();
                ButtonLocalizes = (string[])src.ButtonLocalizes.Clone();
                PrefabName = (string[])src.PrefabName.Clone();
                MessageName = (string[])src.MessageName.Clone();
            }
        }

        void Open(OpenType openType)
        {
            // Runs only when the menu is closed, not loading itself, and configured; a second Open
            // while open is ignored.
            if (IsOpen == false && IsInitSelf == false && Option != null)
            {
                UIUtility.TurnWidget(gameObject, global::OBDATEC.MainUIMediator.Instance.BusinessUISpriteShow, this);
                IsOpen = true;
                if (openType == OpenType.BusinessMenu)
                {
                    // Business menus keep this block until OnCheckFpsFinished turns it off.
                    BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.UIAllTaskMenuController, 50);
                }
                // Cleared so the previous portrait is not shown while the new one loads.
                NPC.mainTexture = null;
                BusinessMenu.SetOpen();
                UIStateRecorder.Instance.Add(new UIStateRecord(gameObject.name, OnClose));
                SetMenuTagText();
                StartCoroutine(UIPrefabManager.Instance.GetAssetObjectAsync(gameObject, GetTextureFromAssest, "ResourcesAB/UI/" + Option.NPCID, true));
                // With five buttons and three labels, buttons 0 to 2 are shown with localized text
                // and buttons 3 and 4 are hidden.
                for (int loopi = 0; loopi < MenuButton.Length; loopi++)
                {
                    if (loopi < Option.ButtonLocalizes.Length)
                    {
                        MenuButton[loopi].SetActive(true);
                        ButtonNames[loopi].Show(new[] { Localization.Get(Option.ButtonLocalizes[loopi]) });
                    }
                    else
                    {
                        MenuButton[loopi].SetActive(false);
                    }
                }
                SetMenuVisible(Option.ButtonLocalizes.Length > 0 ? true : false);
                // Lifted when the tween finishes and AutoWalkDelegate runs, or when a clicked
                // prefab has loaded.
                BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.BusinessMenu, 50);
                // NGUI binds this delegate by method name, so AutoWalkDelegate must keep its name.
                _eventDelegate.Set(this, "AutoWalkDelegate");
                PlayTween.onFinished.Add(_eventDelegate);
                if (openType == OpenType.BusinessMenu)
                {
                    // A business menu appears only when the FPS check calls OnCheckFpsFinished;
                    // the mission element type appears at once.
                    StartCoroutine(FpsChecker.CheckCurrentFPS(this, 10f, OnCheckFpsFinished));
                }
                else
                {
                    SetAllVisible(true);
                    PlayTween.Play(true);
                }
            }
        }

        /// <summary>
        /// Runs once per Open, since it removes itself from the tween's finish list. Only the
        /// current singleton fires the mission element callback.
        /// </summary>
        private void AutoWalkDelegate()
        {
            global::OBDATEC.MainUIMediator.Instance.BusinessUISpriteShow = true;
            BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.BusinessMenu);
            if (_instance == this && global::OBDATEC.MainUIMediator.Instance.EndAutoWalkOpenMissionElementUI != null)
            {
                global::OBDATEC.MainUIMediator.Instance.EndAutoWalkOpenMissionElementUI();
            }
            PlayTween.onFinished.Remove(_eventDelegate);
            _eventDelegate.Clear();
        }

        private void OnCheckFpsFinished()
        {
            BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.UIAllTaskMenuController);
            SetAllVisible(true);
            PlayTween.Play(true);
            UserInputManager.Instance.UIEvent.UIVisiable((int)UIType.GameMenu, false, "UIAllTaskMenuController.Open");
        }

        private void SetMenuVisible(bool isVisible)
        {
            // Relies on the prefab layout: the first grandchild of the first child needs at least
            // five children, and index 2 is left untouched.
            transform.GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive(isVisible);
            transform.GetChild(0).GetChild(0).GetChild(1).gameObject.SetActive(isVisible);
            transform.GetChild(0).GetChild(0).GetChild(3).gameObject.SetActive(isVisible);
            transform.GetChild(0).GetChild(0).GetChild(4).gameObject.SetActive(isVisible);
        }

        private void SetMenuTagText()
        {
            for (int loopi = 0; loopi < MenuTag.Length; loopi++)
            {
                // TagValue needs at least MenuTag.Length entries.
                MenuTag[loopi].text = Localization.Get(Option.TagValue[loopi]);
            }
        }

        private void GetTextureFromAssest(UnityEngine.Object downloadedObj, List<object> paraObj)
        {
            if (downloadedObj != null)
            {
                // An asset that is not a Texture2D gives null here, so the portrait stays empty.
                NPC.mainTexture = downloadedObj as Texture2D;
                NPC.MakePixelPerfect();
            }
        }

        private void SetOption(MenuOption option)
        {
            if (option == null)
            {
                return;
            }
            Option = new MenuOption(option);
        }

        /// <summary>
        /// Reuses the existing Option object, copies each list into a new array, and takes the
        /// toggle's VoiceController as the voice target.
        /// </summary>
        private void SetOption(MenuToggle toggle)
        {
            if (toggle == null)
            {
                return;
            }
            _callerNpc = toggle.GetComponent<VoiceController>();
            if (Option == null)
            {
                Option = new MenuOption();
            }
            Option.NPCID = toggle.NPCTextureID;
            Option.Background = toggle.Background;
            Option.TagValue = toggle.TagValue.ToArray();
            Option.ButtonLocalizes = toggle.ButtonLocalizes.ToArray();
            Option.PrefabName = toggle.PrefabName.ToArray();
            Option.MessageName = toggle.MessageName.ToArray();
        }

        private void SetAllVisible(bool visible)
        {
            for (int loopi = 0; loopi < Element.Length; loopi++)
            {
                Element[loopi].SetActive(visible);
            }
        }

        private void OnUIVisiable(int type, bool isVisible)
        {
            if (type == 1 && IsOpen != isVisible)
            {
                if (IsOpen)
                {
                    Open(null, OpenType.BusinessMenu);
                }
                else
                {
                    OnClose();
                }
            }
        }

        private IEnumerator InitPrefab()
        {
            // Set before the load starts, so a second tap during the load does nothing.
            IsLoadingObject = true;
            yield return StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject, GameObjectCallback, "ResourcesAB/CommonUINew/" + Option.PrefabName[ClickIndex], "UI Root", true));
        }

        /// <summary>
        /// Closes the menu first, then sends the clicked button's message to the loaded prefab;
        /// SendMessage logs an error if no component has that method. The loading flag and the
        /// business block are released even when the load returned null.
        /// </summary>
        private void GameObjectCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            OnCloseNotDisplayBattleUI();
            if (downloadedGameObject != null)
            {
                downloadedGameObject.SendMessage(Option.MessageName[ClickIndex]);
            }
            BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.BusinessMenu);
            IsLoadingObject = false;
        }

        private void InitSelf()
        {
            // This block stays on through the load; the loaded controller's Open turns it on
            // again, and OnCheckFpsFinished lifts it.
            BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.UIAllTaskMenuController, 50);
            StartCoroutine(LoadSelf());
        }

        private IEnumerator LoadSelf()
        {
            yield return StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject, SelfCallback, "ResourcesAB/CommonUINew/UIAllTaskMenuController", "UI Root", true));
        }

        private void SelfCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            // Cleared first so the Open below is not refused; after a failed load the placeholder
            // stays as Instance.
            IsInitSelf = false;
            if (downloadedGameObject != null)
            {   //notice, NGUI Component`s active must be true,it will cause some chaos.
                UIAllTaskMenuController ct = downloadedGameObject.GetComponent<UIAllTaskMenuController>();
                ct._callerNpc = _instance._callerNpc;
                ct._waitedVoice = _instance._waitedVoice;
                ct.Start();
                // Starts hidden; OnCheckFpsFinished shows the elements.
                ct.SetAllVisible(false);
                ct.Open(_instance.Option, OpenType.BusinessMenu);
                // The placeholder is destroyed only after its state has been copied, and _instance
                // then points at the loaded controller.
                Destroy(_instance.gameObject);
                _instance = ct;
            }
        }

        private void PlayNpcVoice()
        {
            // Plays only when the calling NPC has a VoiceController and a voice is queued, then
            // clears the queue so the voice plays once.
            if (_callerNpc && _waitedVoice != VoiceController.Voice.None)
            {
                _callerNpc.Play(_waitedVoice);
                _waitedVoice = VoiceController.Voice.None;
            }
        }

    }
}
