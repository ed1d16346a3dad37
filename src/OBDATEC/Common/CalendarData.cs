/*
 * Parses the calendar table into CalendarData rows kept in the shared Data map by ID, where
 * CalendarChecker reads them. Each row's first run is set from its initiate date plus the start
 * time of day.
 */
using System;
using System.Globalization;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 活動行事曆資料 (calendar table); columns follow CalendarDataType.
    /// Dates are yyyy-MM-dd; ExecutionStartTime is the first run's time of day (HH:mm, or 0 for
    /// midnight); Duration is minutes a run lasts; Period is days between runs for DaysRepeat.
    /// </summary>
    public class CalendarData : BaseData<int, CalendarData>
    {
        public int ID;
        public int ActivityType;
        public string Value1;
        public DateTime InitiateDate;
        public DateTime TerminateDate;
        public CalendarRepeatType RepeatType;
        public DateTime FirstStartTime;
        public int Duration;
        public int Period;

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)CalendarDataType.CalendarDataCount);
        }

        protected void UnitParser(string[] data)
        {
            CalendarData row = new CalendarData();
            row.ID = int.Parse(data[(int)CalendarDataType.CalendarID]);
            row.ActivityType = int.Parse(data[(int)CalendarDataType.ActivityType]);
            row.Value1 = data[(int)CalendarDataType.Value1];
            row.InitiateDate = DateTime.Parse(data[(int)CalendarDataType.InitiateDate], CultureInfo.InvariantCulture);
            row.TerminateDate = DateTime.Parse(data[(int)CalendarDataType.TerminateData], CultureInfo.InvariantCulture);
            // A number that names no repeat type is still stored, and GetRun then gives the row a
            // single run at FirstStartTime.
            row.RepeatType = (CalendarRepeatType)int.Parse(data[(int)CalendarDataType.RepeatType]);
            string start = data[(int)CalendarDataType.ExecutionStartTime];
            // "0" gives a midnight start, so FirstStartTime is InitiateDate itself; otherwise
            // "09:30" added to an InitiateDate at midnight puts the first run at 09:30 that day.
            row.FirstStartTime = start == "0" ? row.InitiateDate : row.InitiateDate + TimeSpan.Parse(start, CultureInfo.InvariantCulture);
            row.Duration = int.Parse(data[(int)CalendarDataType.Duration]);
            row.Period = int.Parse(data[(int)CalendarDataType.Period]);
            // A later row with the same ID replaces the earlier one.
            Data[row.ID] = row;
        }
    }
}
