/*
 * Answers calendar and activity queries for the client against an estimated server time instead of
 * the local clock. A lazily created singleton lives on the GameSystem object, and its Init builds
 * the CalendarChecker that every query forwards to. ServerDateTime keeps only an offset from the
 * local clock, so after one assignment every query uses local time plus that offset. The methods
 * taking a CalendarType array combine results across the types, either OR-ing the answers or
 * returning the first non-zero or non-empty result in array order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Common.Calendar;

namespace OBDATEC
{
    public class CalendarComponent : MonoBehaviour
    {
        static private CalendarComponent _instance = null;

        static public CalendarComponent Instance
        {
            get
            {
                // A GameObject named GameSystem must exist; Init runs only when the component is
                // added here, not when one is already attached.
                if (_instance == null)
                {
                    GameObject go = GameObject.Find("GameSystem");
                    CalendarComponent tmpInstance = go.GetComponent<CalendarComponent>();
                    if (tmpInstance == null)
                    {
                        tmpInstance = go.AddComponent<CalendarComponent>();
                        tmpInstance.Init();
                    }

                    _instance = tmpInstance;
                }

                return _instance;
            }
        }


        private TimeSpan _diff = new TimeSpan();

        /// <summary>
        /// Example: assigning 12:00:10 while the local clock reads 12:00:00 stores +10 s; five
        /// minutes later the getter returns 12:05:10.
        /// </summary>
        public DateTime ServerDateTime
        {
            get { return DateTime.Now + _diff; }
            set { _diff = value - DateTime.Now; }
        }

        public TimeSpan ServerDateTimeDiff
        {
            get { return _diff; }
        }

        private CalendarChecker _checker;

        /// <summary>
        /// Entries that do not parse as int are dropped, so the result can be shorter than the
        /// checker's list.
        /// </summary>
        public List<Int32> GetActivityValueOneList(int type)
        {
            List<Int32> valueList = new List<Int32>();
            List<string> strList = _checker.GetActivityValueOneList(type, ServerDateTime);
            foreach (string strValue in strList)
            {
                int value1;
                if (int.TryParse(strValue, out value1))
                {
                    valueList.Add(value1);
                }
            }

            return valueList;
        }

        public List<string> GetActivityValueOneListString(int type)
        {
            return _checker.GetActivityValueOneList(type, ServerDateTime);
        }

        /// <summary>
        /// Queries the moment timeRange after server time; a negative span looks into the past.
        /// </summary>
        public List<Int32> GetActivityValueOneList(int type, TimeSpan timeRange)
        {
            List<Int32> valueList = new List<Int32>();
            List<string> strList = _checker.GetActivityValueOneList(type, ServerDateTime + timeRange);
            foreach (string strValue in strList)
            {
                int value1;
                if (int.TryParse(strValue, out value1))
                {
                    valueList.Add(value1);
                }
            }

            return valueList;
        }

        public List<string> GetActivityValueOneListString(int type, TimeSpan timeRange)
        {
            return _checker.GetActivityValueOneList(type, ServerDateTime + timeRange);
        }

        public List<Int32> GetActivityValueSortedList(int type, TimeSpan timeRange)
        {
            List<Int32> valueList = new List<Int32>();
            List<string> strList = _checker.GetEventSortedList(type, ServerDateTime + timeRange);
            foreach (string strValue in strList)
            {
                int value1;
                if (int.TryParse(strValue, out value1))
                {
                    valueList.Add(value1);
                }
            }

            return valueList;
        }

        public List<string> GetActivityValueSortedListString(int type, TimeSpan timeRange)
        {
            return _checker.GetEventSortedList(type, ServerDateTime + timeRange);
        }

        public bool IsActivityRunning(int type, int value1)
        {
            return _checker.IsActivityRunning(type, value1, ServerDateTime);
        }

        public bool IsActivityRunning(int type, string value1)
        {
            return _checker.IsActivityRunning(type, value1, ServerDateTime);
        }

        /// <summary>
        /// ORs the answers over the types; a null array gives false, and once one type answers
        /// true, || skips the remaining checker calls.
        /// </summary>
        public bool IsActivityRunning(CalendarType[] types, int value1)
        {
            bool ret = false;
            if (types != null)
            {
                for (int i = 0; i < types.Length; i++)
                {
                    ret = ret || _checker.IsActivityRunning((int) types[i], value1, ServerDateTime);
                }
            }

            return ret;
        }

        /// <summary>
        /// 返回剩余时间，格式是秒
        /// 没有剩余时间，或者没找到指定活动，返回0
        /// </summary>
        public int ActivityRunningLeftTime(int type, int value1)
        {
            return _checker.ActivityRunningLeftTime((int) type, value1, ServerDateTime);
        }
        /// <summary>
        /// Returns the first non-zero remaining time in array order, so a type listed earlier wins;
        /// a null array or all-zero answers give 0.
        /// </summary>
        public int ActivityRunningLeftTime(CalendarType[] types, int value1)
        {
            int ret = 0;
            if (types != null)
            {
                for (int i = 0; i < types.Length; i++)
                {
                    ret = _checker.ActivityRunningLeftTime((int)types[i], value1, ServerDateTime);
                    if (ret != 0)
                    {
                        break;
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// Follows the same first-non-zero rule, using the checker's start-time query.
        /// </summary>
        public int ActivityRunningWillStartTime(CalendarType[] types, int value1)
        {
            int ret = 0;
            if (types != null)
            {
                for (int i = 0; i < types.Length; i++)
                {
                    ret = _checker.ActivityRunningWillStartTime((int)types[i], value1, ServerDateTime);
                    if (ret != 0)
                    {
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// 指定活动在接下来的timeRange时间内，是否会开始
        /// </summary>
        /// <param name="timeRange">时间范围（秒）</param>
        public bool ActivityRunningLeftTimeRange(CalendarType[] types, int value1, int timeRange)
        {
            bool ret = false;
            if (types != null)
            {
                for (int i = 0; i < types.Length; i++)
                {
                    // Short-circuit OR: the checker is not called for types after the first one
                    // that answers true.
                    ret = ret || _checker.IsActivityRunningInTimeRange((int) types[i], value1, ServerDateTime, timeRange);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the first non-empty result. If none is found, it returns the last type's empty
        /// result, or a new empty instance when the array is null or empty.
        /// </summary>
        public CalendarChecker.CalandarDateForClient GetCalanderDataForClient(CalendarType[] types, int value1)
        {
            CalendarChecker.CalandarDateForClient ret = new CalendarChecker.CalandarDateForClient();
            if (types != null)
            {
                for (int i = 0; i < types.Length; i++)
                {
                    ret = _checker.GetCalandarDataForClient((int)types[i], value1, ServerDateTime);
                    if (!ret.IsEmpty())
                    {
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Sets the static instance before creating the checker, so Instance returns this
        /// component.
        /// </summary>
        void Init()
        {
            _instance = this;
            _instance._checker = new CalendarChecker();
        }
    }
}
