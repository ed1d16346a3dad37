/*
 * Controls the event list panel. On first use it loads the UI prefab asynchronously; after that it
 * plays open and close tweens, lays out tabs and fills an infinite list with the selected tab's
 * mission ids. Instance returns the loaded controller, or else a dummy controller on a generated
 * GameObject whose role is to start the load. The load callback stores the loaded component as the
 * instance, reruns Init on it and destroys the dummy. The selected tab and the auto-walk mission
 * are kept in PlayerPrefs. StartAutoMove switches which row shows the walking state while steering
 * the player toward its NPC.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Zenlebex.Framework;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;
using System;

namespace OBDATEC
{
    /// <summary>
    /// 活动界面(角色信息界面左下角)
    /// </summary>
	public class EventListUIController : MonoBehaviour
	{
        private static EventListUIController _dummyInstance;
        private static EventListUIController _instance = null;

        private delegate bool Condition(int x, int y);

        /// <summary>
        /// PlayerPrefs keys: the last selected tab type, and the mission id of the current
        /// auto-walk target (0 when none).
        /// </summary>
        [HideInInspector] public readonly string EventUIPrefs = "EventUITab";
        [HideInInspector] public readonly string EventButtonIsOn = "EventButton";

        private const int _hourToSecond = 3600;

        /// <summary>
        /// When set, TabTypesetting shows the emergency tab in front and shifts the other tabs one
        /// slot right.
        /// </summary>
        [HideInInspector] public bool IsEmergencyMissionOn;

        [SerializeField] private EventListUITab _currentSelectedTab;
        [SerializeField] private GameObject _emergencyTab;
        [SerializeField] private GameObject[] _tabs;

        [SerializeField] private InfiniteListPopulator _itemPopulator;
        [SerializeField] private PlayTweenController _tweenController;
        [SerializeField] private GameObject _eventListPage;

        private EventListTabData.EventListTabType _currentSelectedTabType
        = EventListTabData.EventListTabType.Daily;

        private EventBehavior _currentBehavior;

        private bool _isOpen;

        private System.Action _callBack;

        private int _missionID = -1;

        /// <summary>
        /// Mission ids of the current tab, copied from it by MissionDateSetUp before each list
        /// build.
        /// </summary>
        private ArrayList _missionIDCache = new ArrayList();

        private static System.Action tx;

        public static EventListUIController Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                // The dummy is created once and reused until the loaded instance replaces it.
                if (_dummyInstance == null)
                {
                    GameObject gameObject = new GameObject("EventList_dummyInstance");
                    _dummyInstance = gameObject.AddComponent<EventListUIController>();
                }
                _dummyInstance.gameObject.SetActive(true);
                return _dummyInstance;
            }
        }

        public void Init(System.Action callBack = null)
        {
            _callBack = callBack;
            // The first call arrives on the dummy before the panel exists. It shows a blocking
            // panel and loads the prefab, and InitEventListCallback then calls Init again on the
            // loaded instance with the saved callback.
            if (_instance == null)
            {
                BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.LoadUI,50);
                StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(this.gameObject, InitEventListCallback, "ResourcesAB/CommonUINew/EventUI", "UI Root", true));
                return;
            }
            else
            {
                _isOpen = true;
                UIUtility.ObjectSetActive(_eventListPage, true, this);


                // The list is rebuilt only after the open tween finishes, and the current tab is
                // then clicked again.
                _tweenController.SetOnFinishedEvent(() => {
                    Refresh();
                    if (_currentSelectedTab != null)
                        _currentSelectedTab.OnClickTab();
                });
                _tweenController.PlayTweeners(true);

                TabTypesetting();

                // Restores the saved tab type, defaulting to Daily.
                _currentSelectedTabType = (EventListTabData.EventListTabType)PlayerPrefs.GetInt(Instance.EventUIPrefs, (int)EventListTabData.EventListTabType.Daily);
            }
        }

        public void Init(int missionID)
        {
            _missionID = missionID;
            if (_instance == null)
            {
                StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(this.gameObject, InitEventListCallback, "ResourcesAB/CommonUINew/EventUI", "UI Root", true));
                return;
            }
            else
            {
                _isOpen = true;
                UIUtility.ObjectSetActive(_eventListPage, true, this);

                _tweenController.SetOnFinishedEvent(() =>
                {
                });
                _tweenController.PlayTweeners(true);

                // Scans the tabs in order and passes the index from the first tab containing the
                // mission (a non-negative result) to InitTableView with the cached ids.
                for (int i = 0; i < _tabs.Length; i++)
                {
                    if (_tabs[i] != null)
                    {
                        EventListUITab temp = _tabs[i].GetComponent<EventListUITab>();

                        if (temp != null)
                        {
                            int tabIndex = temp.MissionIndexInThisTab(missionID);

                            if (tabIndex >= 0)
                            {
                                _itemPopulator.InitTableView(_missionIDCache, tabIndex, 0, "RepositionListNotUseTableReposition");
                                break;
                            }
                        }
                    }
                }
            }
        }

        public void Refresh()
        {
            TabTypesetting();
            ListSetUp();
        }

        public void OnTabchange(EventListUITab tab)
        {
            if (_currentSelectedTab != null)
            {
                _currentSelectedTab.SetOn(false);
            }
            _currentSelectedTab = tab;
            _currentSelectedTab.SetOn(true);
            _currentSelectedTabType = tab.TabType;
            // EventBehavior.SetRemainTime reads these calendar types, so they are set before
            // Refresh rebuilds the rows.
            EventListUtility.CurrentCalendarTypes = tab.TabCalendarTypes;
            PlayerPrefs.SetInt(Instance.EventUIPrefs, (int)tab.TabType);
            Refresh();
        }

        public void OnClickCloseButton()
        {
            // When open, the list is cleared and the page is hidden only after the close tween
            // ends. When already closed, the page is hidden immediately.
            if (_isOpen)
            {
                _itemPopulator.ClearAllTableChild();
                _isOpen = false;
                _tweenController.SetOnFinishedEvent(() => { UIUtility.ObjectSetActive(_eventListPage, false, this); });
                _tweenController.PlayTweeners(false);
            }
            else
            {
                UIUtility.ObjectSetActive(_eventListPage, false, this);
            }
        }

        public void ClearAutoWalkButton()
        {
            // Resetting the marker stops rebuilt rows from restoring the walking state.
            PlayerPrefs.SetInt(EventButtonIsOn, 0);

            if (_currentBehavior != null)
            {
                _currentBehavior.SetOpen();
            }

            if (AutoGuidePlay.Instance != null)
            {
                AutoGuidePlay.Instance.ShowPlayObject(false);
            }
        }

        public void StartAutoMove(EventBehavior behavior)
        {
            // Auto-run is switched off while the target changes and the previous row is reset to
            // its open display. Then the new NPC position is searched and auto-run is re-enabled.
            MainPlayerAutoMove.Instance.IsAutoRun = false;

            if (_currentBehavior != null)
            {
                _currentBehavior.SetOpen();
            }

            MainPlayerAutoMove.Instance.SearchTargetNPCPosition(behavior.TargetNpcID);
            MainPlayerAutoMove.Instance.IsAutoRun = true;

            AutoGuidePlay.Instance.ShowPlayObject(true);

            _currentBehavior = behavior;

            _currentBehavior.SetWalking();


            // Saving the mission id lets EventBehavior.Init show this row as walking when the list
            // is rebuilt.
            PlayerPrefs.SetInt(EventButtonIsOn, _currentBehavior.ThisMissionID);

            // Mission groups without a button mapping store -1.
            if (EventListUtility.MissionGroupToButtonID.ContainsKey((SceneMain.MissionGroupIndex)behavior.MissionBusinessType))
            {
                MainUIMediator.Instance.AutoWalkMissionElementIndex = EventListUtility.MissionGroupToButtonID[(SceneMain.MissionGroupIndex)behavior.MissionBusinessType];
            }
            else
            {
                MainUIMediator.Instance.AutoWalkMissionElementIndex = -1;
            }
        }

        public void MissionDateSetUp()
        {
            _missionIDCache = _currentSelectedTab.MissionIDCache;
        }

        void Start()
        {
            // Only the loaded instance subscribes; the dummy created by Instance skips this, and
            // OnDestroy applies the same test.
            if (this == _instance)
            {
                if (AutoGuidePlay.Instance != null)
                {
                    AutoGuidePlay.Instance.ShowPlayObject(false);
                }

                Singleton<UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);
                _currentSelectedTabType = (EventListTabData.EventListTabType)PlayerPrefs.GetInt(EventUIPrefs, (int)EventListTabData.EventListTabType.Daily);

                _itemPopulator.InfiniteItemInitFinishedEvent += InfiniteItemInitFinishedEvent;
            }
        }

        void OnDestroy()
        {
            if (this == _instance)
            {
                Singleton<UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
                _itemPopulator.InfiniteItemInitFinishedEvent -= InfiniteItemInitFinishedEvent;
            }
        }

        private void ListSetUp()
        {
            MissionDateSetUp();
            if (_missionIDCache != null)
            {
                _itemPopulator.InitTableView(_missionIDCache);
            }
        }

        private void InitEventListCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.LoadUI);
            if (downloadedGameObject != null)
            {
                _instance = downloadedGameObject.GetComponent<EventListUIController>();
                _instance.Init(_callBack);

                // Once the real instance exists, the dummy is destroyed, so later Instance calls
                // return the loaded controller.
                UIPrefabManager.Instance.DestroyPrefabObj(_dummyInstance.gameObject, false);
                return;
            }
            else
            {
                Debug.LogError("[ItemList.InitItemListCallback] downloadedGameObject is null.");
                return;
            }
        }

        private void OnUIVisiable(int type, bool isVisible, string callerName)
        {
            if (type == 0)
            {
                // Visibility events of type 0 show the page only if it is also logically open.
                UIUtility.ObjectSetActive(_eventListPage, isVisible && this._isOpen, this);
            }
        }

        private void TabTypesetting()
        {
            if (IsEmergencyMissionOn)
            {
                _emergencyTab.SetActive(true);
                // With the emergency tab at x = -240, tab i sits at -120 + 120 * i, so three tabs
                // land at -120, 0 and 120. Without it, tab 0 moves to -240.
                _emergencyTab.transform.localPosition = new Vector3(
                    -240 + 0 * 120, 270, 0);

                for (int i = 0; i < _tabs.Length; i++)
                {
                    _tabs[i].transform.localPosition = new Vector3
                        (-120 + i * 120, 270, 0);
                }
            }
            else
            {
                UIUtility.ObjectSetActive(_emergencyTab, false, this);
                for (int i = 0; i < _tabs.Length; i++)
                {
                    _tabs[i].transform.localPosition = new Vector3
                        (-240 + i * 120, 270, 0);
                }
            }
        }

        private void InfiniteItemInitFinishedEvent(bool result)
        {
            // Runs after the populator finishes building rows. The Init callback fires once and is
            // then cleared.
            _currentSelectedTab.SetEventNewSightSymbol();
            UIRootTopInfomation.Instance.SetEventNewSightSymbol();
            if(this._callBack != null)
            {
                this._callBack();
                this._callBack = null;
            }
        }
    }
}
