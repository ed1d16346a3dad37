/*
 * Provides static state and helpers for the event list. It reads the display day range from the
 * Constant table and keeps a played-mission ID list stored in PlayerPrefs under the player's name.
 * It also keeps "sight" records that track whether each calendar occurrence has been seen yet. The
 * sight records are loaded from PlayerPrefsAdapter the first time a write method finds them empty,
 * and the whole set is stored again after every AddSightInfo or ChangeSightInfo. AddSightInfo
 * registers an occurrence as unseen, IsFirstSight reports true for it, and ChangeSightInfo(...,
 * true) clears that state.
 */
using System;
using System.Collections.Generic;
using OBDATEC.Common;
using UnityEngine;
using OBDATEC.Common.Calendar;
using OBDATEC.ClientPlugin;
using OBDATEC.Protocol;

namespace OBDATEC
{
    /// <summary>
    /// variable & method for EventList
    /// </summary>
    public static class EventListUtility
    {
        #region public variable

        public static CalendarType CurrentCalendarType;

        public static CalendarType[] CurrentCalendarTypes;

        #endregion public variable

        #region Static Method
        public static int EventListDayRange
        {
            get
            {
                // The Value01 of the "EventsDisplayList" constant row, which event list tabs pass
                // to CalendarUtility as the day range.
                return OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["EventsDisplayList"].Value01;
            }
        }

        #endregion Static Method

        #region private static variable

        public static string EventListUpdateActionName = "EventListUpdate";

        public static Dictionary<Common.SceneMain.MissionGroupIndex, int> MissionGroupToButtonID = new Dictionary<Common.SceneMain.MissionGroupIndex, int>() { 
            {Common.SceneMain.MissionGroupIndex.AC, 0},
            {Common.SceneMain.MissionGroupIndex.M10F, 0},
            {Common.SceneMain.MissionGroupIndex.M17E, 0},
            {Common.SceneMain.MissionGroupIndex.InvestigateAC, 1},
            {Common.SceneMain.MissionGroupIndex.InvestigateM10F, 1}
        };

        /// <summary>
        /// A parsed copy of the stored played list, rebuilt on every IsMissionPlayed call with
        /// non-empty data.
        /// </summary>
        private static List<int> _playedList = new List<int>();

        /// <summary>
        /// The outer key is the calendar ID as a string, the inner key is the start date from
        /// ToShortDateString, and the value is a boxed bool meaning "seen". An empty map is treated
        /// as not yet loaded.
        /// </summary>
        private static Dictionary<string, Dictionary<string, object>> _missionSight = new Dictionary<string, Dictionary<string, object>>();

        private static int _maxKeepDay
        {
            get
            {
                // This is negative so that AddDays moves back seven days from an occurrence's
                // start time.
                return -7;
            }
        }

        #endregion private static variable

        #region Public Method

        public static Dictionary<string, Dictionary<string, object>> MissionSight
        {
            get { return _missionSight; }
        }

        public static bool IsMissionPlayed(int missionID)
        {
            // An empty string, from either no current player or no saved data, returns false
            // without touching _playedList.
            string playedStrings = GetPlayedListData();

            if (!string.IsNullOrEmpty(playedStrings))
            {
                SetPlayedList(playedStrings);
                if (_playedList.Contains(missionID))
                {
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        public static string GetPlayedListData()
        {
            string nameString = GetPlayerPrefsName();

            if (!string.IsNullOrEmpty(nameString))
            {
                return UnityEngine.PlayerPrefs.GetString(nameString, string.Empty);
            }
            else
            {
                return string.Empty;
            }
        }

        public static void Clear()
        {
            // Sight data is keyed by Current.name, while the played list is keyed by
            // Info.PlayerName. Because the map is emptied, the next write reloads it from the
            // now-empty stored string.
            string name = MainPlayerInfoComponent.Current.name;

            PlayerPrefsAdapter.SetString(name + PlayerPrefsAdapter.MissionSight, string.Empty);

            _missionSight.Clear();
        }

        public static bool AddSightInfo(int calandarID, DateTime startTime)
        {
            if (MainPlayerInfoComponent.Current == null)
            {
                return false;
            }

            if (!SetSightInfo())
            {
                return false;
            }

            // An existing date entry is left alone, so calling this again does not reset a seen
            // flag back to false.
            if (_missionSight.ContainsKey(calandarID.ToString()))
            {
                if (!_missionSight[calandarID.ToString()].ContainsKey(startTime.ToShortDateString()))
                {
                    _missionSight[calandarID.ToString()][startTime.ToShortDateString()] = false;
                }
            }
            else
            {
                _missionSight[calandarID.ToString()] = new Dictionary<string, object>();
                _missionSight[calandarID.ToString()][startTime.ToShortDateString()] = false;
            }

            // refresh cache

            if (_missionSight[calandarID.ToString()].Count > 1)
            {
                Dictionary<string, object>.Enumerator enumerator = _missionSight[calandarID.ToString()].GetEnumerator();

                // Keys are collected first and removed afterwards, because removing from a
                // Dictionary while enumerating it invalidates the enumerator.
                List<string> deleteList = new List<string>();

                while (enumerator.MoveNext())
                {
                    // The comparison relies on DateTime.Parse reading back the ToShortDateString
                    // format used when the key was written.
                    if ((DateTime.Parse(enumerator.Current.Key) < startTime.AddDays(_maxKeepDay)))
                    {
                        deleteList.Add(enumerator.Current.Key);
                    }
                }

                for (int i = 0; i < deleteList.Count; i++)
                {
                    if (_missionSight.ContainsKey(calandarID.ToString()))
                    {
                        _missionSight[calandarID.ToString()].Remove(deleteList[i]);
                    }
                }
            }

            StoreSightInfo();

            return true;
        }

        public static bool ChangeSightInfo(OBDATEC.Common.Calendar.CalendarChecker.CalandarDateForClient calandarData, bool result)
        {
            // NextStartTime is the occurrence date, the same one IsFirstSight looks up, so the
            // date keys line up.
            return ChangeSightInfo(calandarData.CalanderID, calandarData.NextStartTime, result);
        }

        public static bool ChangeSightInfo(int calandarID, DateTime startTime, bool result)
        {
            if (MainPlayerInfoComponent.Current == null)
            {
                return false;
            }

            if (!SetSightInfo())
            {
                return false;
            }

            // Only an existing calendar/date entry is updated. An unknown one is ignored, yet the
            // data is still stored and the method returns true.
            if (_missionSight.ContainsKey(calandarID.ToString()))
            {
                if (_missionSight[calandarID.ToString()].ContainsKey(startTime.ToShortDateString()))
                {
                    _missionSight[calandarID.ToString()][startTime.ToShortDateString()] = result;
                }
            }

            StoreSightInfo();

            return true;
        }

        public static bool IsFirstSight(OBDATEC.Common.Calendar.CalendarChecker.CalandarDateForClient calandarData)
        {
            if (MainPlayerInfoComponent.Current == null)
            {
                return false;
            }

            bool result = false;

            // The result is true only when the entry exists and is still false. This method does
            // not call SetSightInfo, so it sees only data already loaded by an add or change.
            if (_missionSight.ContainsKey(calandarData.CalanderID.ToString()))
            {
                if (_missionSight[calandarData.CalanderID.ToString()].ContainsKey(calandarData.NextStartTime.ToShortDateString()))
                {
                    result = !((bool)_missionSight[calandarData.CalanderID.ToString()][calandarData.NextStartTime.ToShortDateString()]);
                }
            }

            return result;
        }

        #endregion Public Method

        #region Private

        private static string GetPlayerPrefsName()
        {
            if (MainPlayerInfoComponent.Current != null)
            {
                PlayerInfo info = MainPlayerInfoComponent.Current.Info as PlayerInfo;

                // Produces a key of the form "<PlayerName>_PlayedList".
                string name = info.PlayerName + "_PlayedList";

                return name;
            }
            else
            {
                return string.Empty;
            }
        }

        private static void SetPlayedList(string playedStringList)
        {
            // RemoveEmptyEntries skips blanks, so "12,,40" yields [12, 40].
            string[] stringArray = playedStringList.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            _playedList.Clear();

            for (int i = 0; i < stringArray.Length; i++)
            {
                _playedList.Add(int.Parse(stringArray[i]));
            }
        }

        private static bool SetSightInfo()
        {
            // A non-empty map is never re-read. An empty stored string leaves the map empty and
            // still returns true, so the next call reads storage again.
            if (_missionSight.Count != 0)
            {
                return true;
            }

            if (MainPlayerInfoComponent.Current == null)
            {
                return false;
            }

            string name = MainPlayerInfoComponent.Current.name;

            string storeString = PlayerPrefsAdapter.GetString(name + PlayerPrefsAdapter.MissionSight, string.Empty);

            Dictionary<string, object> decodeData = NormalDictCodec.Decode(storeString);

            _missionSight.Clear();

            Dictionary<string, object>.Enumerator enumerator = decodeData.GetEnumerator();

            while (enumerator.MoveNext())
            {
                // Each outer value is itself an encoded string, which is decoded into that
                // calendar's date map.
                _missionSight[enumerator.Current.Key] = NormalDictCodec.Decode((string)enumerator.Current.Value);
            }

            return true;
        }

        private static void StoreSightInfo()
        {
            Dictionary<string, object> encodeData = new Dictionary<string, object>();
            string name = MainPlayerInfoComponent.Current.name;

            Dictionary<string, Dictionary<string, object>>.Enumerator enumerator = _missionSight.GetEnumerator();

            while (enumerator.MoveNext())
            {
                // Each inner map is encoded to a string before the outer map is encoded, mirroring
                // the two-level decode in SetSightInfo.
                encodeData[enumerator.Current.Key] = NormalDictCodec.Encode(enumerator.Current.Value);
            }

            PlayerPrefsAdapter.SetString(name + PlayerPrefsAdapter.MissionSight, NormalDictCodec.Encode(encodeData));
        }

        #endregion Private
    }
}
