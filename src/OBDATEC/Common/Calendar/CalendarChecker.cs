using System;
using System.Collections.Generic;

namespace OBDATEC.Common.Calendar
{
    /// <summary>
    /// Answers calendar questions from the calendar table (CalendarData) at a given moment: which
    /// activities of a type run, how long a run has left, when the next one starts. A row's runs
    /// begin at FirstStartTime and repeat by RepeatType (every Period days, monthly or yearly),
    /// each lasting Duration minutes; no run starts before InitiateDate or ends after
    /// TerminateDate.
    /// </summary>
    public class CalendarChecker
    {
        /// <summary>
        /// The calendar row and the start of its current or next run. CalanderID 0 means none.
        /// </summary>
        public class CalandarDateForClient
        {
            public int CalanderID;
            public DateTime NextStartTime;

            public bool IsEmpty()
            {
                return CalanderID == 0;
            }
        }

        /// <summary>
        /// The run of row that is going on at, or else the next one; false when none is left.
        /// </summary>
        private static bool GetRun(CalendarData row, DateTime at, out DateTime start, out DateTime end)
        {
            start = row.FirstStartTime;
            end = start;
            int duration = row.Duration > 0 ? row.Duration : 0;
            for (int n = 0; ; n++)
            {
                switch (row.RepeatType)
                {
                    case CalendarRepeatType.DaysRepeat:
                        start = row.FirstStartTime.AddDays((double)n * (row.Period > 0 ? row.Period : 1));
                        break;
                    case CalendarRepeatType.MonthRepeat:
                        start = row.FirstStartTime.AddMonths(n);
                        break;
                    case CalendarRepeatType.AnnualRepeat:
                        start = row.FirstStartTime.AddYears(n);
                        break;
                    default:
                        if (n > 0)
                        {
                            return false;
                        }
                        break;
                }
                end = start.AddMinutes(duration);
                if (end > row.TerminateDate)
                {
                    return false;
                }
                if (start >= row.InitiateDate && end > at)
                {
                    return true;
                }
            }
        }

        private static bool IsRunning(CalendarData row, DateTime at)
        {
            DateTime start, end;
            return GetRun(row, at, out start, out end) && start <= at;
        }

        private static IEnumerable<CalendarData> Rows(int type, string value1)
        {
            foreach (CalendarData row in BaseData<int, CalendarData>.Data.Values)
            {
                if (row.ActivityType == type && (value1 == null || row.Value1 == value1))
                {
                    yield return row;
                }
            }
        }

        public List<string> GetActivityValueOneList(int type, DateTime at)
        {
            List<string> list = new List<string>();
            foreach (CalendarData row in Rows(type, null))
            {
                if (IsRunning(row, at) && !list.Contains(row.Value1))
                {
                    list.Add(row.Value1);
                }
            }
            return list;
        }

        /// <summary>
        /// The running values, the run that started first coming first.
        /// </summary>
        public List<string> GetEventSortedList(int type, DateTime at)
        {
            List<KeyValuePair<DateTime, string>> runs = new List<KeyValuePair<DateTime, string>>();
            foreach (CalendarData row in Rows(type, null))
            {
                DateTime start, end;
                if (GetRun(row, at, out start, out end) && start <= at)
                {
                    runs.Add(new KeyValuePair<DateTime, string>(start, row.Value1));
                }
            }
            runs.Sort((x, y) => x.Key.CompareTo(y.Key));
            List<string> list = new List<string>();
            foreach (KeyValuePair<DateTime, string> run in runs)
            {
                if (!list.Contains(run.Value))
                {
                    list.Add(run.Value);
                }
            }
            return list;
        }

        public bool IsActivityRunning(int type, int value1, DateTime at)
        {
            return IsActivityRunning(type, value1.ToString(), at);
        }

        public bool IsActivityRunning(int type, string value1, DateTime at)
        {
            foreach (CalendarData row in Rows(type, value1))
            {
                if (IsRunning(row, at))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Seconds left of the longest current run; 0 when none runs.
        /// </summary>
        public int ActivityRunningLeftTime(int type, int value1, DateTime at)
        {
            int left = 0;
            foreach (CalendarData row in Rows(type, value1.ToString()))
            {
                DateTime start, end;
                if (GetRun(row, at, out start, out end) && start <= at)
                {
                    left = Math.Max(left, (int)(end - at).TotalSeconds);
                }
            }
            return left;
        }

        /// <summary>
        /// Seconds until the nearest next start; 0 while a run is going on or when none is left.
        /// </summary>
        public int ActivityRunningWillStartTime(int type, int value1, DateTime at)
        {
            int wait = 0;
            foreach (CalendarData row in Rows(type, value1.ToString()))
            {
                DateTime start, end;
                if (GetRun(row, at, out start, out end))
                {
                    if (start <= at)
                    {
                        return 0;
                    }
                    int seconds = (int)(start - at).TotalSeconds;
                    wait = wait == 0 ? seconds : Math.Min(wait, seconds);
                }
            }
            return wait;
        }

        /// <summary>
        /// Whether a run is going on or starts within timeRange seconds.
        /// </summary>
        public bool IsActivityRunningInTimeRange(int type, int value1, DateTime at, int timeRange)
        {
            foreach (CalendarData row in Rows(type, value1.ToString()))
            {
                DateTime start, end;
                if (GetRun(row, at, out start, out end) && start <= at.AddSeconds(timeRange))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first matching row with a run left, with that run's start.
        /// </summary>
        public CalandarDateForClient GetCalandarDataForClient(int type, int value1, DateTime at)
        {
            CalandarDateForClient ret = new CalandarDateForClient();
            foreach (CalendarData row in Rows(type, value1.ToString()))
            {
                DateTime start, end;
                if (GetRun(row, at, out start, out end))
                {
                    ret.CalanderID = row.ID;
                    ret.NextStartTime = start;
                    break;
                }
            }
            return ret;
        }
    }
}
