/*
 * Builds, per event list tab, an ordered list of mission IDs from SceneMain data and schedules
 * notifications for missions still to start. MissionIDArrayListBulider groups a tab's missions by
 * DateCheck, MissionShowFilter splits the groups by whether any of their missions is running, and
 * OpenMissionHandle and UnopenMissionHandle each keep one mission per group, chosen by recommended
 * level against the player's level. Running picks come first in the result, followed by picks that
 * fall inside the day range. Results go into two static dictionaries, one per tab and one per
 * running mission, whose entries are replaced but never cleared on each rebuild.
 * EventNotificationSetUp runs the pass over every tab row, and each not-yet-open pick registers a
 * timed callback that runs it again.
 */
using System;
using System.Collections.Generic;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Common.Calendar;
using EventListTabType = OBDATEC.Common.EventListTabData.EventListTabType;
using Zenlebex.Framework;

namespace OBDATEC
{
    public static class CalendarUtility
    {
        /// <summary>
        /// Ordering test for ListSort: true means x belongs before y.
        /// </summary>
        private delegate bool Condition(int x, int y);

        /// <summary>
        /// Seconds per hour; UnopenMissionHandle multiplies it by 24 and dayRange to get its window
        /// in seconds.
        /// </summary>
        public const int HourToSecond = 3600;

        const int _timeDayRange = 3;    

        /// <summary>
        /// Last list built for each tab, replaced by every MissionIDArrayListBulider call for that
        /// tab.
        /// </summary>
        private static Dictionary<EventListTabType, System.Collections.ArrayList> _eventListMissionIDCache = new Dictionary<EventListTabType, System.Collections.ArrayList>();
        /// <summary>
        /// Calendar ID and next start time for each running mission placed by OpenMissionHandle,
        /// keyed by mission ID; entries are overwritten, never removed here.
        /// </summary>
        private static Dictionary<int, CalendarChecker.CalandarDateForClient> _missionIDToCalandarDateForClientDic = new Dictionary<int, CalendarChecker.CalandarDateForClient>();


        public static Dictionary<EventListTabType, System.Collections.ArrayList> EventListMissionIDCache
        {
            get { return _eventListMissionIDCache; }
        }

        public static Dictionary<int, CalendarChecker.CalandarDateForClient> MissionToCalandarDateForClientDic
        {
            get { return _missionIDToCalandarDateForClientDic; }
        }

        /// <summary>
        /// dic is not cleared first, so passing one dictionary for several tabs mixes earlier tabs'
        /// missions into every later result.
        /// </summary>
        public static System.Collections.ArrayList MissionIDArrayListBulider(Dictionary<int, List<int>> dic, EventListTabType tabType, CalendarType[] calendarType, int dayRange)
        {
            //取得該TabType所有MissionID
            BaseMissionIDFilter(dic, tabType);

            //存取於_eventListMissionIDCache
            _eventListMissionIDCache[tabType] = MissionShowFilter(dic, calendarType, dayRange);

            return _eventListMissionIDCache[tabType];
        }

        #region -Mission & It's tab filter

        public static void BaseMissionIDFilter(Dictionary<int, List<int>> dic, EventListTabType tabType)
        {
            foreach (KeyValuePair<int, SceneMain> pair in BaseData<int, SceneMain>.Data)
            {
                if (pair.Value.EventListGroup == (int)tabType)
                {
                    // Missions are grouped under their DateCheck value; several missions can share
                    // one group.
                    ListDicAdd(dic, pair.Value.DateCheck, pair.Value.ID);
                }
            }
        }

        public static System.Collections.ArrayList MissionShowFilter(Dictionary<int, List<int>> dic, CalendarType[] calendarType, int dayRange)
        {
            //開啟過的mission
            Dictionary<int, List<int>> openMissionDic = new Dictionary<int, List<int>>();

            //未開啟過的mission
            Dictionary<int, List<int>> unopenMissionDic = new Dictionary<int, List<int>>();


            //分成兩群
            foreach (KeyValuePair<int, List<int>> pair in dic)
            {
                // A group counts as open when any one of its missions is running under the given
                // calendar types.
                bool allUnopen = true;

                for (int i = 0; i < pair.Value.Count; i++)
                {
                    if (CalendarComponent.Instance.IsActivityRunning(calendarType, pair.Value[i]))
                    {
                        allUnopen = false;
                    }
                }

                // Groups keyed 0 fall into neither branch, so their missions never reach the
                // result.
                if (!allUnopen && pair.Key != 0)
                {
                    openMissionDic[pair.Key] = new List<int>();
                    foreach(int value in pair.Value) openMissionDic[pair.Key].Add(value);
                }
                else if (allUnopen && pair.Key != 0)
                {
                    unopenMissionDic[pair.Key] = new List<int>();
                    foreach(int value in pair.Value) unopenMissionDic[pair.Key].Add(value);
                }
            }

            //{ 開啟過的mission
            //由等級高到低
            //選擇該等級最長剩餘時間的  // 如果未開啟則以即將開啟為標準
            //
            //}

            //{ 未開啟過的mission
            //在指定天數內
            //  由等級高到低
            //  選擇該等級最短剩餘時間的
            //}

            System.Collections.ArrayList missionList = new System.Collections.ArrayList(OpenMissionHandle(openMissionDic, calendarType));
            // Appended after the running picks, so every running mission precedes every
            // not-yet-open one.
            List<int> temp = UnopenMissionHandle(unopenMissionDic, calendarType, dayRange);

            foreach (int value in temp)
            {
                missionList.Add(value);
            }

            return missionList;
        }

        public static void EventNotificationSetUp(int dayRange = 0)
        {
            foreach (KeyValuePair<int, EventListTabData> dataLine in BaseData<int, EventListTabData>.Data)
            {
                List<EventListTabData.EventListTabGroup> data = dataLine.Value.DataList;

                CalendarType[] calendarType = new CalendarType[data.Count];
                for (int i = 0; i < data.Count; i++)
                {
                    calendarType[i] = data[i].CalendarType;
                }

                Dictionary<int, List<int>> dic = new Dictionary<int, List<int>>();

                // All groups' calendar types are collected above, but the loop breaks after one
                // call, so only the first group's TabType is built; a row with no groups builds
                // nothing.
                for (int i = 0; i < data.Count; i++)
                {
                    MissionIDArrayListBulider(dic, data[i].TabType, calendarType, dayRange);
                    break;
                }
            }
        }

        private static List<int> OpenMissionHandle(Dictionary<int, List<int>> openMissionDic, CalendarType[] calendarType)
        {

            //選擇要用的
            Dictionary<int, List<int>> useableMissionDic = new Dictionary<int, List<int>>();

            // Without a current player there is no level to compare against, so no picks are made.
            if (MainPlayerInfoComponent.Current == null) return new List<int>();
            int playerLevel = (MainPlayerInfoComponent.Current.Info as PlayerInfo).PlayerLevel;

            foreach (KeyValuePair<int, List<int>> pair in openMissionDic)
            {
                // Per group, takes the running mission with the highest RecommendedLV strictly
                // below the player's level, filed under that level.
                int maxLevel = int.MinValue;
                int levelStoreID = 0;

                for (int j = 0; j < pair.Value.Count; j++)
                {
                    if (BaseData<int, SceneMain>.Data.ContainsKey(pair.Value[j]))
                    {
                        if (BaseData<int, SceneMain>.Data[pair.Value[j]].RecommendedLV < playerLevel && BaseData<int, SceneMain>.Data[pair.Value[j]].RecommendedLV > maxLevel)
                        {
                            if (CalendarComponent.Instance.IsActivityRunning(calendarType, pair.Value[j]))
                            {
                                maxLevel = BaseData<int, SceneMain>.Data[pair.Value[j]].RecommendedLV;
                                levelStoreID = pair.Value[j];
                            }
                        }
                    }
                }

                int minLevel = int.MaxValue;
                // When no mission qualified, or the best level is 0 or less, the group takes its
                // running mission with the lowest RecommendedLV instead; a group with nothing
                // running adds nothing.
                if (maxLevel > 0)
                {
                    ListDicAdd(useableMissionDic, maxLevel, levelStoreID);
                }
                else
                {
                    int minLevelStoreID = 0;
                    for (int j = 0; j < pair.Value.Count; j++)
                    {
                        if (BaseData<int, SceneMain>.Data[pair.Value[j]].RecommendedLV < minLevel)
                        {
                            if (CalendarComponent.Instance.IsActivityRunning(calendarType, pair.Value[j]))
                            {
                                minLevel = BaseData<int, SceneMain>.Data[pair.Value[j]].RecommendedLV;
                                minLevelStoreID = pair.Value[j];
                            }
                        }
                    }

                    if (minLevel != int.MaxValue)
                    {
                        ListDicAdd(useableMissionDic, minLevel, minLevelStoreID);
                    }
                }
            }

            //{將每個等級挑出來的MID排序}

            foreach (KeyValuePair<int, List<int>> pair in useableMissionDic)
            {
                // Within one level, the mission with the least running time left comes first.
                ListSort(useableMissionDic[pair.Key], (int x, int y) =>
                    {
                        return CalendarComponent.Instance.ActivityRunningLeftTime(calendarType, x) < CalendarComponent.Instance.ActivityRunningLeftTime(calendarType, y);
                    });
            }

            List<int> openMissionList = new List<int>();
            List<int> openMissionLevelList = new List<int>(useableMissionDic.Keys);
            // Levels come out lowest first: picks at levels 12, 5 and 8 are emitted as 5, 8, 12.
            ListSort(openMissionLevelList, (int x, int y) =>
                {
                    return x < y;
                });

            for (int i = 0; i < openMissionLevelList.Count; i++)
            {
                for (int j = 0; j < useableMissionDic[openMissionLevelList[i]].Count; j++)
                {
                    openMissionList.Add(useableMissionDic[openMissionLevelList[i]][j]);

                    // Registers sight info, then stores a fresh CalandarDateForClient holding only
                    // this mission's calendar ID and next start time.
                    CalendarChecker.CalandarDateForClient tempClient = CalendarComponent.Instance.GetCalanderDataForClient(calendarType, useableMissionDic[openMissionLevelList[i]][j]);
                    EventListUtility.AddSightInfo(tempClient.CalanderID, tempClient.NextStartTime);

                     _missionIDToCalandarDateForClientDic[useableMissionDic[openMissionLevelList[i]][j]] = new CalendarChecker.CalandarDateForClient();
                     _missionIDToCalandarDateForClientDic[useableMissionDic[openMissionLevelList[i]][j]].CalanderID = tempClient.CalanderID;
                     _missionIDToCalandarDateForClientDic[useableMissionDic[openMissionLevelList[i]][j]].NextStartTime = tempClient.NextStartTime;
                }
            }

            return openMissionList;
        }

        /// <summary>
        /// Keeps missions that pass the range check against dayRange * 24 * 3600 seconds (3 gives
        /// 259200), then applies the same level pick without the running check.
        /// </summary>
        private static List<int> UnopenMissionHandle(Dictionary<int, List<int>> dic, CalendarType[] calendarType, int dayRange)
        {
            //找出未開啟活動當中活動時間範圍內的
            Dictionary<int, List<int>> tempMissionDic = new Dictionary<int, List<int>>();

            foreach (KeyValuePair<int, List<int>> pair in dic)
            {
                for (int j = 0; j < pair.Value.Count; j++)
                {
                    // Only missions passing ActivityRunningLeftTimeRange for the window are kept;
                    // dayRange 0, the EventNotificationSetUp default, gives a window of 0 seconds.
                    if (CalendarComponent.Instance.ActivityRunningLeftTimeRange(calendarType, pair.Value[j], dayRange * 24 * HourToSecond))
                    {
                        ListDicAdd(tempMissionDic, pair.Key, pair.Value[j]);
                    }
                }
            }

            //選擇要用的
            Dictionary<int, List<int>> useableMissionDic = new Dictionary<int, List<int>>();

            if (MainPlayerInfoComponent.Current == null) return new List<int>();
            int playerLevel = (MainPlayerInfoComponent.Current.Info as PlayerInfo).PlayerLevel;
            foreach (KeyValuePair<int, List<int>> pair in tempMissionDic)
            {
                List<int> tempMissionList = pair.Value;

                //挑出個等級裡面第一個開啟活動  // 如果都未開啟找最即將開啟的
                int maxLevel = int.MinValue;
                int levelStoreID = 0;

                // Same level pick as for running missions but with no running check, since these
                // groups hold no running mission.
                for (int j = 0; j < tempMissionList.Count; j++)
                {
                    if (BaseData<int, SceneMain>.Data.ContainsKey(tempMissionList[j]))
                    {
                        if (BaseData<int, SceneMain>.Data[tempMissionList[j]].RecommendedLV < playerLevel && BaseData<int, SceneMain>.Data[tempMissionList[j]].RecommendedLV > maxLevel)
                        {
                            maxLevel = BaseData<int, SceneMain>.Data[tempMissionList[j]].RecommendedLV;
                            levelStoreID = tempMissionList[j];
                        }
                    }
                }

                int minLevel = int.MaxValue;
                if (maxLevel > 0)
                {
                    ListDicAdd(useableMissionDic, maxLevel, levelStoreID);
                }
                else
                {
                    int minLevelStoreID = 0;
                    for (int j = 0; j < tempMissionList.Count; j++)
                    {
                        if (BaseData<int, SceneMain>.Data[tempMissionList[j]].RecommendedLV < minLevel)
                        {
                            minLevel = BaseData<int, SceneMain>.Data[tempMissionList[j]].RecommendedLV;
                            minLevelStoreID = tempMissionList[j];
                        }
                    }

                    if (minLevel != int.MaxValue)
                    {
                        ListDicAdd(useableMissionDic, minLevel, minLevelStoreID);
                    }
                }
            }

            //{將每個等級挑出來的MID排序

            foreach (KeyValuePair<int, List<int>> pair in useableMissionDic)
            {
                // Within one level, the mission whose start is furthest away comes first.
                ListSort(useableMissionDic[pair.Key], (int x, int y) =>
                    {
                        return CalendarComponent.Instance.ActivityRunningWillStartTime(calendarType, x) > CalendarComponent.Instance.ActivityRunningWillStartTime(calendarType, y);
                    });
            }

            List<int> openMissionList = new List<int>();
            List<int> openMissionLevelList = new List<int>(useableMissionDic.Keys);
            ListSort(openMissionLevelList, (int x, int y) =>
            {
                return x < y;
            });

            for (int i = 0; i < openMissionLevelList.Count; i++)
            {
                for (int j = 0; j < useableMissionDic[openMissionLevelList[i]].Count; j++)
                {
                    int missionID = useableMissionDic[openMissionLevelList[i]][j];
                    openMissionList.Add(useableMissionDic[openMissionLevelList[i]][j]);

                    #region -Add Notification
                    if (BaseData<int, SceneMain>.Data.ContainsKey(missionID))
                    {
                        // Removing by name before adding keeps one pending notification per
                        // mission name across repeated setups.
                        NotificationManager.Instance.RemoveNotificationMsg(BaseData<int, SceneMain>.Data[missionID].Name, false);
                        NotificationManager.Instance.AddNewNotificationMsg(BaseData<int, SceneMain>.Data[missionID].Name, DateTime.Now.AddSeconds(CalendarComponent.Instance.ActivityRunningWillStartTime(calendarType, missionID)), false);

                        // At that same start time, a mediator entry under
                        // EventListUpdateActionName reruns EventNotificationSetUp with
                        // EventListUtility.EventListDayRange, rebuilding the lists once the
                        // mission opens.
                        BasePlayerInfoMediator<CalandarPerformanceMediator>.Instance.AddNewData(EventListUtility.EventListUpdateActionName, DateTime.Now.AddSeconds(CalendarComponent.Instance.ActivityRunningWillStartTime(calendarType, missionID)), () => { EventNotificationSetUp(EventListUtility.EventListDayRange); });
                    }
                    #endregion
                }
            }

            return openMissionList;
        }
        #endregion

        #region -Some tool method

        /// <summary>
        /// Appends newInt under key, creating the list on first use; duplicate IDs are kept.
        /// </summary>
        private static void ListDicAdd(Dictionary<int, List<int>> originalDic, int key, int newInt)
        {
            if (originalDic.ContainsKey(key) == true)
            {
                originalDic[key].Add(newInt);
            }
            else
            {
                List<int> temp = new List<int>();
                temp.Add(newInt);
                originalDic[key] = temp;
            }
        }

        /// <summary>
        /// Stable in-place insertion sort: each item moves left while condition holds against its
        /// left neighbour, and since every caller's test is strict, equal items keep their order;
        /// with x &lt; y, [3, 1, 2] becomes [1, 2, 3].
        /// </summary>
        private static void ListSort(List<int> list, Condition condition)
        {
            for (int i = 1; i < list.Count; i++)
            {
                int key = list[i];
                int j = i;
                for (; j > 0 && condition(key, list[j - 1]); j--)
                {
                    list[j] = list[j - 1];
                }
                list[j] = key;
            }
        }
        #endregion

    }
}
