/*
 * Reads a two-column table of (tab type, calendar type) rows and groups them by tab type in Data.
 * Each row becomes an EventListTabGroup. The first row of a tab type creates a new
 * EventListTabData holding it, and later rows with the same tab type are appended to that entry's
 * DataList.
 */
using Zenlebex.Framework.Logging;
using System;
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    public class EventListTabData : BaseData<int, EventListTabData>
    {
        public List<EventListTabGroup> DataList = new List<EventListTabGroup>();

        /// <summary>
        /// Gives the column positions in each row; Count is the column total passed to the parser.
        /// </summary>
        public enum EventListTabDataType
        {
            TabType = 0,
            CalendarType,

            Count,
        }
        public enum EventListTabType
        {
            Daily = 1,
            Event,
            Emergency,
        }

        public class EventListTabGroup
        {
            public EventListTabType TabType;
            public CalendarType CalendarType;
        }

        protected override void FileParser(Stream streamData)
        {
            if(streamData == null)
            {
                CommonLogger.Error("[ItemFilterData.FileParser] Stream is Null");
            }
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)EventListTabDataType.Count);
        }
        protected void UnitParser(string[] data)
        {
            var newData = new EventListTabData();
            var tabType = (EventListTabType)int.Parse(data[(int)EventListTabDataType.TabType]);
            var calType = (CalendarType)int.Parse(data[(int)EventListTabDataType.CalendarType]);

            var tmp = new EventListTabGroup();
            tmp.TabType = tabType;
            tmp.CalendarType = calType;
            newData.DataList.Add(tmp);
            // On this path newData is dropped and only tmp joins the existing entry. For example,
            // rows "1,3" and "1,5" give one Daily entry with two groups.
            if (Data.ContainsKey((int)tabType))
            {
                Data[(int)tabType].DataList.Add(tmp);
                return;
            }

            Data.Add((int)tabType, newData);
        }
    }
}
