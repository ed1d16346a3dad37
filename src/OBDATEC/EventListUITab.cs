/*
 * Runs one tab of an event list screen. On Start it loads its calendar types from the
 * EventListTabData row for its tab type and builds its cached list of mission IDs. It then shows
 * itself as off and selects itself through the controller if its tab type matches the value saved
 * in PlayerPrefs. A click rebuilds the cache before notifying the controller. Each rebuild also
 * refreshes the new-event badge from the sight records in EventListUtility, and a non-empty
 * Emergency tab raises the controller's emergency flag.
 */
using System.Collections.Generic;
using OBDATEC.Common;
using System.Collections;

namespace OBDATEC
{
    public class EventListUITab : UnityEngine.MonoBehaviour
    {
        #region SetOnInspector


        [UnityEngine.SerializeField]
        private UnityEngine.GameObject _newHintObject;

        [UnityEngine.SerializeField]
        private UnityEngine.GameObject _onObject;

        [UnityEngine.SerializeField]
        private UnityEngine.GameObject _offObject;

        [UnityEngine.SerializeField]
        private EventListTabData.EventListTabType _tabType;

        [UnityEngine.SerializeField]
        private CalendarType[] _tabCalendarTypes;


        /// <summary>
        /// Replaced by the table's DataList in SetUpTabCalendarTypes and read only there to fill
        /// _tabCalendarTypes.
        /// </summary>
        private List<OBDATEC.Common.EventListTabData.EventListTabGroup> _tabGroup = new List<EventListTabData.EventListTabGroup>();

        /// <summary>
        /// Holds boxed ints and is null until NewTagAndCacheSetUp runs from Start or OnClickTab, so
        /// the members that read it need that call first.
        /// </summary>
        private ArrayList _currentTabCacheMissionID;

        #endregion SetOnInspector

        #region public get property


        public EventListTabData.EventListTabType TabType
        {
            get
            {
                return _tabType;
            }
        }

        public CalendarType[] TabCalendarTypes
        {
            get
            {
                return _tabCalendarTypes;
            }
        }

        public ArrayList MissionIDCache
        {
            get
            {
                return _currentTabCacheMissionID;
            }
        }

        #endregion public get property


        #region Monebehaviour Method

        #region public

        /// <summary>
        /// MissionCacheSetUp + SetOn: e.g. when one Tab is clicked, set currentTabCache & notify TourEvent-Controller + set gameObject.
        /// </summary>
        public void OnClickTab()
        {
            // Rebuilding first means the cache and badge are already current when the controller
            // is told about the tab change.
            NewTagAndCacheSetUp();

            EventListUIController.Instance.OnTabchange(this);
        }

        /// <summary>
        /// for controller use, uncheck Tab (but don't notify Controller).
        /// </summary>
        public void SetOn(bool isOn)
        {
            _onObject.SetActive(isOn);
            _offObject.SetActive(!isOn);

        }

        /// <summary>
        /// for deep-link use, just check target missionIDIndex is in this cache or not.
        /// </summary>
        public int MissionIndexInThisTab(int missionID)
        {
            // Matches by SceneMain EventListGroup, not by ID, and both IDs need a table row. With
            // a cache of [101, 205] where 205 shares a group with missionID 300, the method
            // selects this tab and returns 1. With no match it returns -1 and does not notify the
            // controller.
            for (int i = 0; i < _currentTabCacheMissionID.Count; i++)
            {
                if (BaseData<int, OBDATEC.Common.SceneMain>.Data.ContainsKey((int)_currentTabCacheMissionID[i]) && BaseData<int, OBDATEC.Common.SceneMain>.Data.ContainsKey(missionID))
                {
                    if (BaseData<int, OBDATEC.Common.SceneMain>.Data[(int)_currentTabCacheMissionID[i]].EventListGroup == BaseData<int, OBDATEC.Common.SceneMain>.Data[missionID].EventListGroup)
                    {
                        EventListUIController.Instance.OnTabchange(this);

                        return i;
                    }
                }
            }

            return -1;
        }

        public void SetEventNewSightSymbol()
        {
            bool anyFirstSight = false;

            foreach (int missionID in _currentTabCacheMissionID)
            {
                if (CalendarUtility.MissionToCalandarDateForClientDic.ContainsKey(missionID))
                {
                    // Missions without a client calendar entry are skipped. Once the flag is true,
                    // the || short-circuits and IsFirstSight is not called for the remaining
                    // missions.
                    anyFirstSight = anyFirstSight || OBDATEC.EventListUtility.IsFirstSight(CalendarUtility.MissionToCalandarDateForClientDic[missionID]);
                }
            }

            UIUtility.ObjectSetActive(_newHintObject, anyFirstSight, this);
        }

        #endregion public

        #region private

        private void Start()
        {
            SetUpTabCalendarTypes();

            NewTagAndCacheSetUp();

            SetOn(false);

            // The default is Daily, so with nothing saved under the controller's key the Daily tab
            // selects itself on Start.
            if ((int)_tabType == UnityEngine.PlayerPrefs.GetInt(EventListUIController.Instance.EventUIPrefs, (int)EventListTabData.EventListTabType.Daily))
            {
                EventListUIController.Instance.OnTabchange(this);
            }
        }

        private void NewTagAndCacheSetUp()
        {
            // The builder receives an empty dictionary, and this method does not read it
            // afterwards.
            Dictionary<int, System.Collections.Generic.List<int>> _missionDic = new Dictionary<int, List<int>>();

            _currentTabCacheMissionID = CalendarUtility.MissionIDArrayListBulider(_missionDic, _tabType, _tabCalendarTypes, EventListUtility.EventListDayRange);

            if (_tabType == EventListTabData.EventListTabType.Emergency)
            {
                if (_currentTabCacheMissionID.Count > 0)
                {
                    // The flag is only ever set to true here and is never cleared by this class.
                    EventListUIController.Instance.IsEmergencyMissionOn = true;
                }
            }
            SetEventNewSightSymbol();
            UIRootTopInfomation.Instance.SetEventNewSightSymbol();
        }

        private void SetUpTabCalendarTypes()
        {
            // With no table row for this tab type, the calendar types set in the inspector are
            // kept.
            if (BaseData<int, OBDATEC.Common.EventListTabData>.Data.ContainsKey((int)_tabType))
            {
                _tabGroup = BaseData<int, OBDATEC.Common.EventListTabData>.Data[(int)_tabType].DataList;

                _tabCalendarTypes = new CalendarType[_tabGroup.Count];

                for (int i = 0; i < _tabGroup.Count; i++)
                {
                    _tabCalendarTypes[i] = _tabGroup[i].CalendarType;
                }
            }
        }

        #endregion private

        #endregion Monebehaviour Method
    }
}
