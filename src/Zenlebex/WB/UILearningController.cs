/*
 * Drives the learning (course) screen. It lists the course groups and courses the player can
 * learn, checks the stock of the consumed item, sends learning requests through the player's RPC,
 * and shows the running, paused, finished and assigning displays with a countdown and progress
 * bar. Access goes through Instance, which on first use creates a placeholder component that loads
 * the real UI prefab asynchronously. Calls made before the prefab arrives only record the wanted
 * view or LearningState, and SelfCallback replays them on the loaded controller before destroying
 * the placeholder. The running, paused and finished displays each hide everything through
 * ResetWidgets before enabling their own pieces.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework;
using LitJson;
using Math = System.Math;
namespace Zenlebex.WB
{
    /// <summary>
    /// Exists in two roles: the placeholder created by Instance (IsInitSelf true, no inspector
    /// references) and the component inside the loaded prefab, which holds the inspector wiring and
    /// does the actual display.
    /// </summary>
    public class UILearningController : MonoBehaviour
    {
        /// <summary>
        /// Indexes LearningMainObject. Assigning (1) is where UILearningAssigning is looked up, and
        /// Count bounds the loop in SetAllVisible.
        /// </summary>
        public enum LearningMainType
        {
            Learning,
            Assigning,
            Count
        }

        /// <summary>
        /// Second index of GroupObject. SetupLearning finds children whose names equal these member
        /// names, so renaming Start or Over breaks the child lookup. Over (1) also selects
        /// InfoLocalization[1].
        /// </summary>
        public enum GroupTypeIndex
        {
            Start,
            Over,
            Count
        }

        /// <summary>
        /// Which list is shown: Class for course groups, Course for the courses of one group.
        /// OnCancelButton uses it to decide between closing the screen and going back one level.
        /// </summary>
        public enum UIStateIndex
        {
            Class,
            Course,
            Count
        }

        /// <summary>
        /// Background[0] backs the learning displays and Background[1] backs the course lists.
        /// </summary>
        public enum BackgroundIndex
        {
            LearningUIBackground,
            TaskUIBackground,
            Count
        }

        /// <summary>
        /// First index of MainObject and GroupObject; Count (3) bounds the loops over both.
        /// </summary>
        public enum GroupIndex
        {
            Top,
            Center,
            Right,
            Count,
        }

        /// <summary>
        /// Last display state requested. On the placeholder it is the only thing kept, and
        /// SelfCallback replays it. The replay switch has no case for None.
        /// </summary>
        public enum LearningStateIndex
        {
            Start,
            Pause,
            Over,
            Assign,
            None,
        }

        public enum OverInfoIndex
        {
            Center,
            Count
        }

        public enum InfoTextIndex
        {
            LV,
            Consume,
            Time,
            Reward
        }

        public enum AssigningTweenIndex
        {
            Top,
            List,
            Info,
            Bottom,
            Count,
        }

        /// <summary>
        /// Pause multiplies each display widget colour by this, and resuming multiplies by
        /// _lighter. A widget at (1,1,1) goes to (0.5,0.5,0.5) and back to (1,1,1). Alpha is 1 in
        /// both factors, so it stays as it was.
        /// </summary>
        private static Color _darker = new Color(0.5f, 0.5f, 0.5f);
        private static Color _lighter = new Color(2, 2, 2);
        /// <summary>
        /// Progress bar foreground colour restored when a paused display becomes active again;
        /// pause sets it to grey.
        /// </summary>
        private static Color32 _cyan = new Color32(0, 232, 255, 255);    // Cyan
        /// <summary>
        /// Either the placeholder created by Instance while the prefab loads, or the loaded
        /// controller. It is cleared on close, so the next Instance access loads the prefab again.
        /// </summary>
        private static UILearningController _instance = null;

        // Inspector
        public GameObject[] LearningMainObject;
        public UIPlayTween PlayTween = null;
        public UIProgressBar ProgerssBar = null;
        public UILabel ProgerssLabel = null;
        public UITweener TweenClockLearning;
        public GameObject[] Background;
        public GameObject Bottoms;
        public GameObject CenterBackground;
        public GameObject[] OverInfo;
        public GameObject[] MainObject;
        /// <summary>
        /// Built in SetupLearning, not in the inspector: [GroupIndex][GroupTypeIndex] gives the
        /// Start and Over children of each MainObject.
        /// </summary>
        public GameObject[][] GroupObject;
        public GameObject[] StartAnimation;
        public GameObject[] OverAnimation;
        public UITableController CourseView;
        public GameObject ClassButton;
        public GameObject CourseButton;
        public UIButton DecisionButton;
        public UILabel DecisionButtonLabel;
        public GameObject BottomInfo;
        public UIButton PauseButton;
        public UIButton ContinueButton;
        public UIWidget[] LearningDisplayWidgets;
        public UIPlayTween PrevTweenBtn = null;
        public UISprite UpperBar;
        public UIButton PageCloseButton;
        public UIButton ReturnButton;
        public GameObject TaskUITitle;
        public GameObject TaskUIView;
        public GameObject OnCourseTitle;
        public UILabel OnCourseTitleText;

        /// <summary>
        /// Bottom info text keys. Element 0 is shown while running, and element 1
        /// (GroupTypeIndex.Over) is shown when finished.
        /// </summary>
        public string[] InfoLocalization = new string[] { "187", "203" };

        // Logic Variable
        [HideInInspector]
        public UIStateIndex State = UIStateIndex.Class;
        public UILabel BottomInfoLabel;
        [HideInInspector]
        public int CourseID = 0;
        private PlayerInfo _playerinfo;
        private GameObject _levelUP;
        /// <summary>
        /// Countdown end. The learning displays reset it to the current time plus the TotalSeconds
        /// entry of CurrentLearningData.
        /// </summary>
        public DateTime OverTime = DateTime.Now.AddMinutes(1);
        private UILearningAssigning _assigning = null;
        /// <summary>
        /// Course group that OnOpenCourseTitle lists even when CanLearning rejects it.
        /// </summary>
        public int BattleLearningID = 10500000;
        private bool _isVisible;
        /// <summary>
        /// Guards OpenCourseView and OpenAssignView against reopening. OnCloseFinished only tears
        /// the screen down while it is false.
        /// </summary>
        private bool _isOpen = false;
        [HideInInspector]
        public LearningStateIndex LearningState = LearningStateIndex.None;
        /// <summary>
        /// Seconds the level-up prefab stays before _delayEnd destroys it.
        /// </summary>
        public float LevelUpLiveSecond = 5.0f;

        //結算資訊
        private int _levelUpAnimeCurLevel = -1;
        /// <summary>
        /// -1 means not recorded. checkLevelUp acts only when the previous level, the previous
        /// experience and the gained experience are all recorded. The previous values are taken in
        /// OnPause, OnContinue and OnClickCancelBtn.
        /// </summary>
        private long _levelUpAnimeCurrentExp = -1;
        private int _levelUpAnimePreLevel = -1;
        private int _levelUpAnimeExp = -1;
        private UILabel overExpInfoText;
        private UILabel overOtherInfoText;
        private UILabel overOtherInfoLocalize;
        /// <summary>
        /// Set by SetDecisionBtnVis(true) for the current CourseID; OnDecisionButton refuses to
        /// send while it is false.
        /// </summary>
        private bool  _isItemEnough;
        /// <summary>
        /// Parallel to PropertyLocalize. Entry x is a key of CurrentLearningData, and entry x of
        /// PropertyLocalize is its label key.
        /// </summary>
        public string[] PropertyIndex = new string[] { "BattleExp","HeathExp","SaviorExp","CommonExp","WairrorExp","MagicExp"};
        public string[] PropertyLocalize = new string[] { "206", "207", "208", "209", "210", "211" };


        private string[] infoText = new string[] { "212", "180", "213", "214" };

        /// <summary>
        /// Makes Start's body run once, although Start is also called from OnSpawned, the Open
        /// methods and SelfCallback.
        /// </summary>
        private bool _startFlag = true;

        // Open requests made on the placeholder while the prefab loads, replayed in SelfCallback.
        private bool _openCourseOnLoad = false;
        private bool _openAssignOnLoad = false;

        //是否被呼叫做為單例的狀態
        public static bool IsInitSelf = false;

        // Singleton
        public static UILearningController Instance
        {
            // The first access with no instance creates an empty GameObject carrying this
            // component as a placeholder and starts loading the prefab. While IsInitSelf is true,
            // further accesses return that placeholder instead of creating another. After a close
            // sets _instance to null, the next access loads again.
            get
            {
                if (_instance == null && !IsInitSelf )
                {
                    IsInitSelf =true;
                    GameObject creation = new GameObject();
                    if (creation != null)
                    {
                        _instance = creation.AddComponent<UILearningController>();
                        _instance.LearningState = LearningStateIndex.None;  //尚未運行
                        _instance.InitSelf();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Reads _instance directly rather than Instance, so a pause signal closes an existing
        /// screen but never starts a prefab load.
        /// </summary>
        public static void OnReceivePause()
        {
            if (_instance)
            {
                _instance.OnClose();
            }
        }

        #region Public Function

        /// <summary>
        /// Clearing _isOpen before the reverse tween lets OnCloseFinished proceed with the
        /// teardown.
        /// </summary>
        public void OnOpenTalker()
        {
            _isOpen = false;
            PlayTween.Play(false);
        }

        /// <summary>
        /// Does nothing while _isOpen is true, so a reopen during the closing tween keeps the
        /// screen. Otherwise it restores scene input, forgets the singleton, destroys the prefab
        /// and opens the task menu.
        /// </summary>
        public void OnCloseFinished()
        {
            if (!_isOpen)
            {
                SetUIEventVisible(true);
                _instance = null;
                UIPrefabManager.Instance.DestroyPrefabObj(this.gameObject, false);
                UIAllTaskMenuController.Instance.Open(null, UIAllTaskMenuController.OpenType.UIMissionElement);
            }
        }

        /// <summary>
        /// Falls back to 100 when the constant table has no LearningDivisor entry.
        /// </summary>
        public float GetLearningDivisor()
        {
            if(BaseData<string, Constant>.Data.ContainsKey("LearningDivisor"))
            {
                return BaseData<string, Constant>.Data["LearningDivisor"].Value01;
            }
            else
            {
                return 100;
            }
            
        }

        /// <summary>
        /// Shows the course-group list: one button per entry of CourseData.GroupIDs that the player
        /// CanLearning, plus BattleLearningID regardless. Each value label shows the localized key
        /// 'T&lt;id&gt;-2', so group 10500000 uses 'T10500000-2'. Nothing is added when the main
        /// player info is missing.
        /// </summary>
        public void OnOpenCourseTitle()
        {
            LearningMainObject[0].SetActive(true);
            State = UIStateIndex.Class;
            MainObject[0].SetActive(true);
            MainObject[1].SetActive(true);
            Background[1].SetActive(true);
            Bottoms.SetActive(true);
            TaskUIView.SetActive(true);
            TaskUITitle.SetActive(true);
            SetUpperBarVisible(true);

            CourseView.ClearButton();
            foreach (var ID in CourseData.GroupIDs)
            {
                CourseData cd = CourseData.Data[ID];
                if (MainPlayerInfoComponent.Current != null && MainPlayerInfoComponent.Current.Info != null)
                {
                    PlayerInfo _info = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                    if (_info.CanLearning(cd) || ID == BattleLearningID)
                    {
                        GameObject button = CourseView.AddButton(ClassButton, ClickClassSlot, cd.ID.ToString(), "T" + cd.ID.ToString());
                        var displayer = button.GetComponent<AbilityDisplayer>();
                        displayer.ValueLabel.text = Localization.Get("T" + cd.ID.ToString() + "-2"); 
                        displayer.ValueLabel.gameObject.SetActive(true);
                    }
                }
            }
            CourseView.Reposition();
        }

        /// <summary>
        /// Relies on the clicked object's parent being named with the numeric group ID. int.Parse
        /// throws on any other name.
        /// </summary>
        public void ClickClassSlot(GameObject btn)
        {
            int BtnId = int.Parse(btn.transform.parent.name);
            OnOpenCourseButton(BtnId);
        }
        /// <summary>
        /// Clicking the already expanded course collapses it, because CheckPrevTween returns true.
        /// Otherwise the previous course collapses and this one is filled in. UpdateByCourseBtn
        /// must run before SetDecisionBtnVis, because it sets the CourseID that the stock check
        /// reads.
        /// </summary>
        public void ClickCourseButton(GameObject clickBtn)
        {
            if (CheckPrevTween(clickBtn)) { return; }

            UpdateByCourseBtn(clickBtn.transform.parent.gameObject);
            PrevTweenBtn = clickBtn.GetComponent<UIPlayTween>();
            SetDecisionBtnVis(true);
        }

        #endregion

        #region OnClick Button

        public void OnCancelButton()
        {
            if (State == UIStateIndex.Class)
            {
                OnOpenTalker();
            }
            else if (State == UIStateIndex.Course)
            {
                SetUIEventVisible(false);
                SetAllVisible(false);
                SetSubVisible(false);
                OnOpenCourseTitle();
            }
        }

        /// <summary>
        /// Sends the learn request with code 0 (a fresh long[1]) and the course id as JSON, for
        /// example {"CourseID":123}. When stock is short it only posts ItemNotEnough and keeps the
        /// screen open. Without player info it closes without sending, and with an unknown CourseID
        /// nothing happens.
        /// </summary>
        public void OnDecisionButton()
        {
            if (CourseData.Data.ContainsKey(CourseID))
            {
                long[] reqLong = new long[1];
                JsonData courseJson = new JsonData();
                courseJson["CourseID"] = CourseID;
                if (MainPlayerInfoComponent.Current != null && MainPlayerInfoComponent.Current.Info != null)
                {
                    PlayerInfo _info = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                    CourseData course = CourseData.Data[CourseID];
                    if (!_isItemEnough)
                    {
                        MessageManager.Instance.SendMessage(SystemMessageType.ItemNotEnough, new object[0]);
                        return;
                    }
                    _info.SendRPCLearning(reqLong, courseJson.ToJson());
                }
                OnClose();
            }
        }

        /// <summary>
        /// Immediate close path. Unlike OnCloseFinished it ignores _isOpen, closes BusinessMenu and
        /// does not open the task menu.
        /// </summary>
        public void OnClose()
        {
            SetAllVisible(false);
            SetUIEventVisible(true);
            _isOpen = false;
            BusinessMenu.Close();
            _instance = null;
            UIPrefabManager.Instance.DestroyPrefabObj(this.gameObject, false);
        }

        /// <summary>
        /// OnAbandon runs only when the confirmation is accepted.
        /// </summary>
        public void OnClickAbandon()
        {
            UIConfirmWindow.Instance.Show("185", "191", OnAbandon, EmptyAction);
        }
        
        public void OnClickPause()
        {
            UIConfirmWindow.Instance.Show("1025", "SYS000950", OnPause, EmptyAction);
        }

        public void OnClickContinue()
        {
            OnContinue();
        }

        #endregion

        #region Learning UI Display

        /// <summary>
        /// Running display; on the placeholder only LearningState is set. Otherwise it restarts the
        /// countdown, shows the Start child of each group and the Pause button, plays the course's
        /// start animation and posts a notification timed by TotalSeconds.
        /// </summary>
        public void OnOpenLearningUIStart()
        {
            LearningState = LearningStateIndex.Start;
            if (!IsInitSelf)
            {
                //Info WidgetsLogic
                CourseID = (int)_playerinfo.CurrentLearningData["Course"];
                OverTime = DateTime.Now.AddSeconds(((int)_playerinfo.CurrentLearningData["TotalSeconds"]));
                ResetWidgets();

                //Display Logic
                Background[0].SetActive(true);
                Bottoms.SetActive(true);
                LearningMainObject[0].SetActive(true);
                for (int x = 0; x < (int)GroupIndex.Count; x++)
                {
                    MainObject[x].SetActive(true);
                }
                SetUpperBarVisible(false);
                OnCourseTitle.SetActive(true);
                BottomInfo.SetActive(true);
                for (int x = 0; x < (int)GroupIndex.Count; x++)
                {
                    GroupObject[x][0].SetActive(true);
                }
                CenterBackground.SetActive(true);
                PauseButton.gameObject.SetActive(true);
                ContinueButton.gameObject.SetActive(false);
                // Undoes the pause darkening only when the previous display was paused.
                // Multiplying by _lighter without a prior darkening would double the widget
                // colours.
                if (_playerinfo.IsPausing)
                {
                    for (int x = 0; x < LearningDisplayWidgets.Length; x++)
                    {
                        LearningDisplayWidgets[x].color *= _lighter;
                    }
                    ProgerssBar.foregroundWidget.color = _cyan;
                }
                _playerinfo.IsPausing = false;
                BusinessMenu.SetOpen();
                if (CourseData.Data.ContainsKey(CourseID))
                {
                    CourseData course = CourseData.Data[CourseID];
                    OnCourseTitleText.text = Localization.Get("N" + course.ID.ToString());
                    // AnimationType is 1-based: type 1 uses StartAnimation[0].
                    StartAnimation[course.AnimationType - 1].SetActive(true);
                    StartAnimation[course.AnimationType - 1].GetComponent<UISpriteAnimation>().enabled = true;
                }
                TweenClockLearning.enabled = true;
                BottomInfoLabel.text = Localization.Get(InfoLocalization[0]);
                NotificationManager.Instance.AddNewNotificationMsg(OnCourseTitleText.text + Localization.Get("274"), ((int)_playerinfo.CurrentLearningData["TotalSeconds"]), false);
            }
        }

        /// <summary>
        /// Paused display with the same layout as the running one, but with Continue instead of
        /// Pause, darkened widgets, a grey bar, and a frozen animation and clock tween.
        /// SetTimeAndProgress is called once here because Update skips it while IsPausing is true.
        /// </summary>
        public void OnDisplayPause()
        {
            LearningState = LearningStateIndex.Pause;

            if (!IsInitSelf)
            {
                //Info WidgetsLogic
                CourseID = (int)_playerinfo.CurrentLearningData["Course"];
                OverTime = DateTime.Now.AddSeconds(((int)_playerinfo.CurrentLearningData["TotalSeconds"]));
                ResetWidgets();

                //Display Logic
                Background[0].SetActive(true);
                Bottoms.SetActive(true);
                LearningMainObject[0].SetActive(true);
                for (int x = 0; x < (int)GroupIndex.Count; x++)
                {
                    MainObject[x].SetActive(true);
                }
                SetUpperBarVisible(false);
                OnCourseTitle.SetActive(true);
                BottomInfo.SetActive(true);
                for (int x = 0; x < (int)GroupIndex.Count; x++)
                {
                    GroupObject[x][0].SetActive(true);
                }
                CenterBackground.SetActive(true);
                PauseButton.gameObject.SetActive(false);
                ContinueButton.gameObject.SetActive(true);

                for(int x = 0;x < LearningDisplayWidgets.Length ;x++)
                {
                    LearningDisplayWidgets[x].color *= _darker;
                }

                ProgerssBar.foregroundWidget.color = Color.grey;

                _playerinfo.IsPausing = true;
                BusinessMenu.SetOpen();
                if (CourseData.Data.ContainsKey(CourseID))
                {
                    CourseData course = CourseData.Data[CourseID];
                    OnCourseTitleText.text = Localization.Get("N" + course.ID.ToString());
                    StartAnimation[course.AnimationType - 1].SetActive(true);
                    StartAnimation[course.AnimationType - 1].GetComponent<UISpriteAnimation>().enabled = false;
                }
                TweenClockLearning.enabled = false;
                SetTimeAndProgress();
                UserInputManager.Instance.UIEvent.UIVisiable(0, false, "UILearningController.OnDisplayPause.1");
                UserInputManager.Instance.UIEvent.UIVisiable(1, false, "UILearningController.OnDisplayPause.2");
                BottomInfoLabel.text = Localization.Get(InfoLocalization[2]);
            }

        }

        /// <summary>
        /// Finished display. Unlike Start and Pause, it refreshes _playerinfo first and reads the
        /// course id from the 'CourseID' entry. The gained experience is kept in _levelUpAnimeExp
        /// for OnOpenLearningUIOverInfo.
        /// </summary>
        public void OnOpenLearningUIOver()
        {
            LearningState = LearningStateIndex.Over;
            RefreshPlayerinfo();

            if (!IsInitSelf)
            {
                //Info WidgetsLogic
                ResetWidgets();

                 
                //Display Logic
                Background[0].SetActive(true);
                Bottoms.SetActive(true);
                LearningMainObject[0].SetActive(true);
                for (int x = 0; x < (int)GroupIndex.Count; x++)
                {
                    MainObject[x].SetActive(true);
                }
                OnCourseTitle.SetActive(true);
                BottomInfo.SetActive(true);
                for (int x = 0; x < (int)GroupIndex.Count; x++)
                {
                    GroupObject[x][(int)GroupTypeIndex.Over].SetActive(true);
                }
                if (_playerinfo.IsPausing)
                {
                    for (int x = 0; x < LearningDisplayWidgets.Length; x++)
                    {
                        LearningDisplayWidgets[x].color *= _lighter;
                    }
                    ProgerssBar.foregroundWidget.color = _cyan;
                }
                _playerinfo.IsPausing = false;

                CenterBackground.SetActive(true);
                _levelUpAnimeExp = (int)_playerinfo.CurrentLearningData["Exp"];
                overExpInfoText.text = ((int)_playerinfo.CurrentLearningData["Exp"]).ToString();
                bool result = false;
                // There is only one property line. If several properties are positive, the last
                // one in PropertyIndex order wins: BattleExp 10 with MagicExp 5 shows the MagicExp
                // label and 5.
                for (int x = 0; x < PropertyIndex.Length; x++)
                {
                    if ((int)_playerinfo.CurrentLearningData[PropertyIndex[x]] > 0 )
                    {
                        overOtherInfoLocalize.text = Localization.Get(PropertyLocalize[x]);
                        overOtherInfoText.text = ((int)_playerinfo.CurrentLearningData[PropertyIndex[x]]).ToString();
                        result = true;
                    }
                }
                overOtherInfoLocalize.gameObject.SetActive(result);  //只有在有屬性時才顯示屬性值
                BusinessMenu.SetOpen();
                CourseID = (int)_playerinfo.CurrentLearningData["CourseID"];
                if (CourseData.Data.ContainsKey(CourseID))
                {
                    CourseData course = CourseData.Data[CourseID];
                    OnCourseTitleText.text = Localization.Get("N" + course.ID.ToString());
                    OverAnimation[course.AnimationType - 1].SetActive(true);
                }
                UserInputManager.Instance.UIEvent.UIVisiable(0, false, "UILearningController.OnOpenLearningUIOver.1");
                UserInputManager.Instance.UIEvent.UIVisiable(1, false, "UILearningController.OnOpenLearningUIOver.2");
                BottomInfoLabel.text = Localization.Get(InfoLocalization[(int)GroupTypeIndex.Over]);
            }

        }

        /// <summary>
        /// Delegates to UILearningAssigning with the current learning data; on the placeholder only
        /// the state is recorded.
        /// </summary>
        public void OnDisplayAssigningUpdate()
        {
            LearningState = LearningStateIndex.Assign;
            if (!IsInitSelf)
            {
                _assigning.OnDisplayAssigningUpdate(_playerinfo.CurrentLearningData);
            }
        }

        /// <summary>
        /// Summary page after finishing. The level check runs before the summary layout is built,
        /// and it starts the level-up popup only if a previous level and experience were recorded.
        /// </summary>
        public void OnOpenLearningUIOverInfo()
        {
            //檢查等級變化
            checkLevelUp(_levelUpAnimeExp);

            SetUIEventVisible(false);
            SetAllVisible(false);
            Background[0].SetActive(true);
            Bottoms.SetActive(true);
            LearningMainObject[0].SetActive(true);
            for (int x = 0; x < (int)GroupIndex.Count; x++)
            {
                MainObject[x].SetActive(true);
            }
            SetSubVisible(false);
            BottomInfo.SetActive(true);
            for (int x = 0; x < (int)OverInfoIndex.Count; x++)
            {
                OverInfo[x].SetActive(true);
            }
            BottomInfoLabel.text = Localization.Get(InfoLocalization[(int)GroupTypeIndex.Over]);
        }

        #endregion

        /// <summary>
        /// Calls Start first so setup has run even if Unity has not yet called it. On the
        /// placeholder it records the request for SelfCallback. A paused course opens straight into
        /// the pause display instead of the group list.
        /// </summary>
        public void OpenCourseView()
        {
            Start();
            if (IsInitSelf)
            {
                _openCourseOnLoad = true;
                return;
            }
            if (!_isOpen)
            {
                if (_playerinfo.IsPausing)
                {
                    OnDisplayPause();
                }
                else
                {
                    SetUIEventVisible(false);
                    SetAllVisible(false);
                    SetSubVisible(false);
                    OnOpenCourseTitle();
                }
                _isOpen = true;
            }
        }

        /// <summary>
        /// Assigning counterpart of OpenCourseView. _assigning exists only after Start has run
        /// SetupMainObject on the loaded controller.
        /// </summary>
        public void OpenAssignView()
        {
            Start();
            if (IsInitSelf)
            {
                _openAssignOnLoad = true;
                return;
            }
            if (!_isOpen)
            {
                SetUIEventVisible(false);
                _assigning.OnAssigning();
                _isOpen = true;
            }
        }
        #region Unity Function

        /// <summary>
        /// Caches the main player's info. Unity runs Awake during AddComponent, so the placeholder
        /// has it too. Update and the display methods read _playerinfo without refreshing it,
        /// except OnOpenLearningUIOver.
        /// </summary>
        void Awake()
        {
            RefreshPlayerinfo();
        }
        /// <summary>
        /// The first object to reach this claims _instance if none is set. The placeholder stops
        /// there. The loaded controller builds GroupObject and the assigning link and hides
        /// everything.
        /// </summary>
        void Start()
        {
            if (_startFlag)
            {
                //從實體檢查單例
                if (_instance == null)
                {
                    _instance = this;
                }

                _startFlag = false;

                if (IsInitSelf)
                {
                    return;
                }
                SetupMainObject();
                SetupLearning();

                SetAllVisible(false);
                SetSubVisible(false);
            }
        }
        /// <summary>
        /// Spawn hook. _startFlag keeps repeated spawns from rebuilding GroupObject.
        /// </summary>
        void OnSpawned()
        {
            Start();
        }

        void OnEnable()
        {
        }

        /// <summary>
        /// Removes the UI visibility handler only when the input manager exists, and clears _isOpen
        /// so the next Open call reopens the screen.
        /// </summary>
        void OnDisable()
        {
            if (UserInputManager.IsExistInstance)
            {
                UserInputManager.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
            }
            _isOpen = false;
        }

        void OnDespawned()
        {
            OnDisable();
        }

        /// <summary>
        /// Refreshes the countdown every frame while not paused. The ContainsKey check guards the
        /// course lookup inside SetTimeAndProgress.
        /// </summary>
        void Update()
        {
            if (!_playerinfo.IsPausing)
            {
                if (CourseData.Data.ContainsKey(CourseID))
                {
                    SetTimeAndProgress();
                }
            }
        }
        #endregion

        private void RefreshPlayerinfo()
        {
            _playerinfo = (PlayerInfo)MainPlayerInfoComponent.Current.Info;
        }

        /// <summary>
        /// Remaining time divided by the full course length gives the unfilled fraction, and the
        /// bar shows the rest. A 30-minute course with 12 minutes left gives 720 / 1800 = 0.4, so
        /// the bar is 0.6 and the label reads 00:12:00. The label uses only the hours, minutes and
        /// seconds parts of the span.
        /// </summary>
        private void SetTimeAndProgress()
        {
            CourseData course = CourseData.Data[CourseID];

            TimeSpan span = OverTime - DateTime.Now;
            TimeSpan courseSpan = new TimeSpan(0, course.Minute, 0);
            int totalSeconds = course.Minute * 60;

            double persent = span.TotalSeconds / courseSpan.TotalSeconds;

            ProgerssLabel.text = String.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
            ProgerssBar.value = 1 - (float)persent;
        }

        /// <summary>
        /// Common first step of the learning displays: hide all panels and sub-objects and disable
        /// scene UI events.
        /// </summary>
        private void ResetWidgets()
        {
            SetAllVisible(false);
            SetSubVisible(false);
            SetUIEventVisible(false);
        }

        /// <summary>
        /// Start and Over animations are always hidden here, even when visible is true; callers
        /// enable the one they need afterwards.
        /// </summary>
        private void SetSubVisible(bool visible)
        {
            for (int x = 0; x < (int)GroupIndex.Count; x++)
            {
                for (int sx = 0; sx < (int)GroupTypeIndex.Count; sx++)
                {
                    GroupObject[x][sx].SetActive(visible);
                }
            }
            CenterBackground.SetActive(visible);
            for (int x = 0; x < StartAnimation.Length; x++)
            {
                StartAnimation[x].SetActive(false);
            }
            for (int x = 0; x < OverAnimation.Length; x++)
            {
                OverAnimation[x].SetActive(false);
            }
            TaskUITitle.SetActive(visible);
            TaskUIView.SetActive(visible);
            BottomInfo.SetActive(visible);
            OnCourseTitle.SetActive(visible);
        }

        private void SetUpperBarVisible(bool visible)
        {
            UpperBar.gameObject.SetActive(visible);
            PageCloseButton.gameObject.SetActive(visible);
            ReturnButton.gameObject.SetActive(visible);
        }

        /// <summary>
        /// Loop bounds come from the enums, so the inspector arrays need at least 2
        /// LearningMainObject, 3 MainObject, 2 Background and 1 OverInfo entries. Passing true also
        /// re-runs the stock check through SetDecisionBtnVis.
        /// </summary>
        private void SetAllVisible(bool visible)
        {
            for (int x = 0; x < (int)LearningMainType.Count; x++)
            {
                LearningMainObject[x].SetActive(visible);
            }
            for (int x = 0; x < (int)GroupIndex.Count; x++)
            {
                MainObject[x].SetActive(visible);
            }
            for (int x = 0; x < (int)BackgroundIndex.Count; x++)
            {
                Background[x].SetActive(visible);
            }
            for (int x = 0; x < (int)OverInfoIndex.Count; x++)
            {
                OverInfo[x].SetActive(visible);
            }
            Bottoms.SetActive(visible);
            BottomInfo.SetActive(visible);
            SetDecisionBtnVis(visible);
        }

        /// <summary>
        /// LearningMainObject[1] is the assigning panel; after its setup the controller gives it a
        /// back reference.
        /// </summary>
        private void SetupMainObject()
        {
            _assigning = LearningMainObject[1].GetComponent<UILearningAssigning>();
            _assigning.OnSetupAssigning();
            _assigning.Controller = this;            

        }

        /// <summary>
        /// Fills GroupObject[3][2]. Enum.Parse turns the digit string into the member ("1" becomes
        /// Over) whose name is the child to find, so each MainObject needs children named Start and
        /// Over. The over-info labels come from child EXP/Label and from child index 2 and its
        /// first child, so the order of OverInfo[0]'s children matters.
        /// </summary>
        private void SetupLearning()
        {
            GroupObject = new GameObject[(int)GroupIndex.Count][];
            for (int x = 0; x < (int)GroupIndex.Count; x++)
            {
                GroupObject[x] = new GameObject[(int)GroupTypeIndex.Count];
                for (int xx = 0; xx < (int)GroupTypeIndex.Count; xx++)
                {
                    GroupTypeIndex group = (GroupTypeIndex)Enum.Parse(typeof(GroupTypeIndex), xx.ToString());
                    GroupObject[x][xx] = MainObject[x].transform.FindChild(group.ToString()).gameObject;
                }
            }
            overExpInfoText = OverInfo[0].transform.FindChild("EXP").FindChild("Label").GetComponent<UILabel>();
            overOtherInfoLocalize = OverInfo[0].transform.GetChild(2).GetComponent<UILabel>();
            overOtherInfoText = OverInfo[0].transform.GetChild(2).GetChild(0).GetComponent<UILabel>();
        }

        /// <summary>
        /// Course list of one group: every CourseData entry whose GroupID matches and that
        /// CanLearning allows. Each button is named by course id and labelled with key
        /// 'N&lt;id&gt;'.
        /// </summary>
        private void OnOpenCourseButton(int groupID)
        {
            State = UIStateIndex.Course;
            MainObject[0].SetActive(true);
            MainObject[1].SetActive(true);
            Background[1].SetActive(true);
            TaskUIView.SetActive(true);
            TaskUITitle.SetActive(true);

            CourseView.ClearButton();
            var dic = CourseData.Data;
            var enumerator = dic.GetEnumerator();
            if (MainPlayerInfoComponent.Current != null && MainPlayerInfoComponent.Current.Info != null)
            {
                PlayerInfo _info = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                while (enumerator.MoveNext())
                {
                    KeyValuePair<int, CourseData> courseEntry = enumerator.Current;
                    if (groupID == courseEntry.Value.GroupID && _info.CanLearning(courseEntry.Value))
                    {
                        CourseView.AddButton(CourseButton, ClickCourseButton, courseEntry.Value.ID.ToString(), "N" + courseEntry.Value.ID.ToString());
                    }
                }
            }
            CourseView.Reposition();
        }

        /// <summary>
        /// Sends a request with code 1. The current level and experience are recorded first, so a
        /// later checkLevelUp has a baseline.
        /// </summary>
        private void OnClickCancelBtn()
        {
            //記錄前一等級
            if (MainPlayerInfoComponent.Current != null && MainPlayerInfoComponent.Current.Info != null)
            {
                PlayerInfo _playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                _levelUpAnimePreLevel = _playerInfo.PlayerLevel;
                _levelUpAnimeCurrentExp = _playerInfo.GetCurPropVal("Exp");
            }

            long[] reqLong = new long[] { 1 };
            JsonData courseJson = new JsonData();
            courseJson["CourseID"] = CourseID;
            SendStopLearningRPC(reqLong, courseJson.ToJson());
        }

        /// <summary>
        /// Shows the stock of the course's consumed item. With ConsumeNum 3 and 2 held, the label
        /// shows "2" in red and OnDecisionButton is blocked; 3 or more shows white. Hiding the
        /// button leaves _isItemEnough unchanged.
        /// </summary>
        private void SetDecisionBtnVis(bool vis)
        {
            DecisionButton.gameObject.SetActive(vis);
            if (vis)
            {
                if (CourseData.Data.ContainsKey(CourseID))
                {
                    CourseData course = CourseData.Data[CourseID];
                    int currentNum = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(course.ConsumeID, ItemFilterType.All);
                    _isItemEnough = currentNum >= course.ConsumeNum;
                    DecisionButtonLabel.text = currentNum.ToString();
                    DecisionButtonLabel.color = _isItemEnough ? Color.white : Color.red;

                }
            }
        }

        /// <summary>
        /// All stop, pause and continue requests go through here; without main player info the
        /// request is dropped.
        /// </summary>
        private void SendStopLearningRPC(long[] reqLong, string reqString)
        {
            if (MainPlayerInfoComponent.Current != null && MainPlayerInfoComponent.Current.Info != null)
            {
                PlayerInfo _info = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                _info.SendRPCLearning(reqLong, reqString);
            }
        }

        /// <summary>
        /// Compares LevelExt.CalcLevel(previous level, previous exp + gained exp) with the previous
        /// level. Level 5 with 900 exp gaining 200 asks for the level at 1100 exp. If that is 6,
        /// PlayerLevel becomes 6 and the popup shows 5 and 6; equal levels change nothing.
        /// </summary>
        private void checkLevelUp(long exp)
        {
            if (exp != -1 && _levelUpAnimePreLevel != -1 && _levelUpAnimeCurrentExp != -1)
            {
                if (MainPlayerInfoComponent.Current != null && MainPlayerInfoComponent.Current.Info != null)
                {
                    PlayerInfo _playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                    int currentLevel = LevelExt.CalcLevel(_levelUpAnimePreLevel, _levelUpAnimeCurrentExp + exp);
                    if (currentLevel != _levelUpAnimePreLevel)
                    {
                        _levelUpAnimeCurLevel = currentLevel;
                        _playerInfo.PlayerLevel = currentLevel;
                        StartCoroutine(levelUp(_levelUpAnimeCurLevel,_levelUpAnimePreLevel));
                    }
                }
            }
        }
        /// <summary>
        /// Blocks input with the level-up blocking type, then loads the popup prefab. The parameter
        /// list order (new level, then previous) is what _levelUpCallback reads back.
        /// </summary>
        private IEnumerator levelUp(int current,int playerLevel)
        {
            var paraObj = new List<object>();
            paraObj.Add(current);
            paraObj.Add(playerLevel);

            BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.LVUPAnime, 50);
            yield return StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject
                , _levelUpCallback
                , paraObj
                , "ResourcesAB/AnimationUI/LevelUp_Reward"
                , "UI Root"
                , true));
        }

        /// <summary>
        /// Show receives the previous level before the new one. _delayEnd removes the popup and the
        /// block after LevelUpLiveSecond.
        /// </summary>
        private void _levelUpCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                int current = (int)paraObj[0];
                int playerLevel = (int)paraObj[1];
                _levelUP = downloadedGameObject;
                _levelUP.GetComponent<AbilityDisplayerPlus>().Show(Localization.Get("432"), playerLevel.ToString(), current.ToString());

                StartCoroutine(_delayEnd());
            }
        }

        /// <summary>
        /// Turns the blocking panel off even if the popup was already destroyed.
        /// </summary>
        private IEnumerator _delayEnd()
        {
            yield return new WaitForSeconds(LevelUpLiveSecond);
            if(_levelUP != null)
            {
                UIPrefabManager.Instance.DestroyPrefabObj(_levelUP, false);
            }
            BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.LVUPAnime);
        }

        /// <summary>
        /// Pause request (code 2); like the other stop requests, it records the level baseline
        /// first.
        /// </summary>
        private void OnPause()
        {
			//記錄前一等級
			if (MainPlayerInfoComponent.Current != null && MainPlayerInfoComponent.Current.Info != null)
            {
                PlayerInfo _playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                _levelUpAnimePreLevel = _playerInfo.PlayerLevel;
                _levelUpAnimeCurrentExp = _playerInfo.GetCurPropVal("Exp");
            }
            long[] reqLong = new long[] { 2 };
            JsonData courseJson = new JsonData();
            courseJson["CourseID"] = CourseID;
            SendStopLearningRPC(reqLong, courseJson.ToJson());
        }

        /// <summary>
        /// Continue request (code 3), with the same baseline recording.
        /// </summary>
        private void OnContinue()
        {
			//記錄前一等級
			if (MainPlayerInfoComponent.Current != null && MainPlayerInfoComponent.Current.Info != null)
            {
                PlayerInfo _playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                _levelUpAnimePreLevel = _playerInfo.PlayerLevel;
                _levelUpAnimeCurrentExp = _playerInfo.GetCurPropVal("Exp");
            }
            long[] reqLong = new long[] { 3 };
            JsonData courseJson = new JsonData();
            courseJson["CourseID"] = CourseID;
            SendStopLearningRPC(reqLong, courseJson.ToJson());
        }

        /// <summary>
        /// Abandon request with code 1, the same code as OnClickCancelBtn, but it records no level
        /// baseline.
        /// </summary>
        private void OnAbandon()
        {
            long[] reqLong = new long[] { 1 };
            JsonData courseJson = new JsonData();
            courseJson["CourseID"] = CourseID;
            SendStopLearningRPC(reqLong, courseJson.ToJson());
        }

        /// <summary>
        /// No-op used as the cancel action of the confirmation windows.
        /// </summary>
        private void EmptyAction()
        {
        }

        /// <summary>
        /// Returns true when the clicked button is the one already expanded: it hides the decision
        /// button, returns the list to its positions and forgets the selection. A different button
        /// collapses the previous one by playing its tween backwards, then returns false so the
        /// caller expands the new one.
        /// </summary>
        private bool CheckPrevTween(GameObject btn)
        {
            if (PrevTweenBtn != null)
            {
                if (PrevTweenBtn == btn.GetComponent<UIPlayTween>())
                {
                    SetDecisionBtnVis(false);
                    CourseView.ReturnPosition(btn.transform.parent);
                    PrevTweenBtn = null;
                    return true;
                }
                else
                {
                    PrevTweenBtn.Play(false);
                    PrevTweenBtn = null;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the course id from the button's name and fills its item labels. The reward text
        /// starts with ':' and appends each positive experience value with its label, later ones
        /// after ', '. Exp 50 and MagicExp 5 give ':' + label 205 + '50, ' + label 211 + '5'.
        /// </summary>
        private void UpdateByCourseBtn(GameObject courseBtn)
        {
            CourseView.SetPosition(courseBtn.transform);
            CourseID = int.Parse(courseBtn.name);
            CourseData _courseData = CourseData.Data[CourseID];
            StringBuilder strb = new StringBuilder();
            strb.Append(":");
            if (_courseData.Exp > 0)
            {
                strb.Append(Localization.Get("205") + _courseData.Exp);
            }
            if (_courseData.BattleExp > 0)
            {
                strb.Append(", " + Localization.Get("206") + _courseData.BattleExp);
            }
            if (_courseData.HeathExp > 0)
            {
                strb.Append(", " + Localization.Get("207") + _courseData.HeathExp);
            }
            if (_courseData.SaviorExp > 0)
            {
                strb.Append(", " + Localization.Get("208") + _courseData.SaviorExp);
            }
            if (_courseData.CommonExp > 0)
            {
                strb.Append(", " + Localization.Get("209") + _courseData.CommonExp);
            }
            if (_courseData.WairrorExp > 0)
            {
                strb.Append(", " + Localization.Get("210") + _courseData.WairrorExp);
            }
            if (_courseData.MagicExp > 0)
            {
                strb.Append(", " + Localization.Get("211") + _courseData.MagicExp);
            }

            UILearningCourseItem item = courseBtn.GetComponent<UILearningCourseItem>();
            item.LvContent.text = ":" + _courseData.CourseLV;
            item.ConsumeContent.text = ":" + ItemDataUtility.GetItemName(_courseData.ConsumeID) + " * " + _courseData.ConsumeNum;
            item.TimeContent.text = ":" + _courseData.Minute + " " + Localization.Get("476");
            item.RewardContent.text = strb.ToString();
        }
        /// <summary>
        /// Reacts only to visibility type 2, and only when the value changes, so repeated
        /// broadcasts of the same value do nothing.
        /// </summary>
        private void OnUIVisiable(int type, bool isVisible, string callerName)
        {
            if (type == 2 && _isVisible != isVisible)
            {
                _isVisible = isVisible;
                SetAllVisible(_isVisible);
            }
        }

        /// <summary>
        /// The mediator is forced active so both UIVisiable calls go out; when hiding, it is
        /// switched off only after them. Event receiving on Camera.main follows the same flag.
        /// </summary>
        private void SetUIEventVisible(bool isVisible)
        {
            (UserInputManager.Instance.UIEvent as BaseUIEventMeditaor).IsActive = true;
            UserInputManager.Instance.UIEvent.UIVisiable(1, isVisible, "UILearningController.SetUIEventVisible");
            UserInputManager.Instance.UIEvent.UIVisiable(0, isVisible, "UILearningController.SetUIEventVisible");

            if (!isVisible)
            {
                (UserInputManager.Instance.UIEvent as BaseUIEventMeditaor).IsActive = false;
            }
            CameraManager.SetCameraCanReceiveEvent(Camera.main, isVisible);
        }

        /// <summary>
        /// Starts the asynchronous prefab load for the placeholder.
        /// </summary>
        private void InitSelf()
        {
            StartCoroutine(LoadSelf());
        }

        /// <summary>
        /// Loads LearningUI under UI Root; SelfCallback receives the loaded object.
        /// </summary>
        private IEnumerator LoadSelf()
        {
            yield return StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject
                , SelfCallback
                , "ResourcesAB/CommonUINew/LearningUI"
                , "UI Root"
                , true));
        }

        /// <summary>
        /// Runs on the placeholder. IsInitSelf is cleared first so the loaded controller's Start
        /// and display calls do real work. Open requests and the last LearningState recorded on the
        /// placeholder (still _instance here) are replayed on the new controller, then the
        /// placeholder is destroyed and replaced. If loading yields null, IsInitSelf is still
        /// cleared and the placeholder stays as _instance.
        /// </summary>
        private void SelfCallback(GameObject downloadedGameObject,List<object> paraObj)
        {
            IsInitSelf = false; //初始化完自己之後將此值還原
            if (downloadedGameObject != null)
            {
                UILearningController _controller = downloadedGameObject.GetComponent<UILearningController>();
                _controller.Start();
                if (_instance._openCourseOnLoad)
                {
                    _controller.OpenCourseView();
                }
                if (_instance._openAssignOnLoad)
                {
                    _controller.OpenAssignView();
                }
                switch (_instance.LearningState)
                {
                    case LearningStateIndex.Start:
                        _controller.OnOpenLearningUIStart();
                        break;
                    case LearningStateIndex.Pause:
                        _controller.OnDisplayPause();
                        break;
                    case LearningStateIndex.Over:
                        _controller.OnOpenLearningUIOver();
                        break;
                    case LearningStateIndex.Assign:
                        _controller.OnDisplayAssigningUpdate();
                        break;
                }
                //Destroy _instance
                UnityEngine.Object.DestroyObject(_instance.gameObject);
                _instance = _controller;
            }
        }
    }
}
