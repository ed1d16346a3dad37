using System;
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 排程資料: when each timed action runs, in cron form; columns follow CronJobDataIndex. A field is
    /// "*" or a number.
    /// </summary>
    public class CronJobData : BaseData<int, CronJobData>
    {
        /// <summary>
        /// Schedules by action keyword. Rebuilt on each load.
        /// </summary>
        public static Dictionary<string, List<CronJobData>> DataDict = new Dictionary<string, List<CronJobData>>();

        private string[] _fields;

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            DataDict.Clear();
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)CronJobDataIndex.WeekDay + 1);
        }

        protected void UnitParser(string[] data)
        {
            CronJobData newData = new CronJobData();
            newData._fields = new string[(int)CronJobDataIndex.WeekDay + 1];
            Array.Copy(data, newData._fields, newData._fields.Length);
            string keyword = data[(int)CronJobDataIndex.ActionKeyword];
            if (!DataDict.ContainsKey(keyword))
            {
                DataDict[keyword] = new List<CronJobData>();
            }
            DataDict[keyword].Add(newData);
            Data[Data.Count] = newData;
        }

        /// <summary>
        /// Sets next to the first minute after now that the schedule matches, looking a year ahead;
        /// DateTime.MaxValue if none does.
        /// </summary>
        public void GetNextCronTrigger(ref DateTime next)
        {
            DateTime now = DateTime.Now;
            DateTime t = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).AddMinutes(1);
            for (DateTime end = t.AddYears(1); t < end; t = t.AddMinutes(1))
            {
                if (!Match(CronJobDataIndex.Month, t.Month) || !Match(CronJobDataIndex.Day, t.Day) || !Match(CronJobDataIndex.WeekDay, (int)t.DayOfWeek))
                {
                    t = t.Date.AddDays(1).AddMinutes(-1);
                    continue;
                }
                if (Match(CronJobDataIndex.Hour, t.Hour) && Match(CronJobDataIndex.Minute, t.Minute))
                {
                    next = t;
                    return;
                }
            }
            next = DateTime.MaxValue;
        }

        bool Match(CronJobDataIndex field, int value)
        {
            string f = _fields[(int)field];
            return f == "*" || int.Parse(f) == value;
        }
    }
}
