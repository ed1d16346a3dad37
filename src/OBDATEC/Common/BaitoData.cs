/*
 * Reads the part-time job table. BaseData.Load empties Data and calls FileParser, which passes
 * UnitParser to TxtFileParser as the callback for each row. Each call builds a new BaitoData from
 * the row's columns and stores it under the ID text.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 打工資料 (part-time mini games), keyed by the job ID text.
    /// </summary>
    public class BaitoData : BaseData<string, BaitoData>
    {
        public string ID { get; private set; }
        public string Name { get; private set; }
        public string GameSummary { get; private set; }
        public int ActionPoint { get; private set; }
        public float GameDuration { get; private set; }
        /// <summary>
        /// Extra rules by key. The column holds key:value pairs split by ';', e.g. "0:x2;1:x3".
        /// </summary>
        public Dictionary<string, KeyValuePair<string, string>> OtherCondition { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 8);
        }

        protected void UnitParser(string[] data)
        {
            BaitoData newData = new BaitoData();
            newData.ID = data[0];
            newData.Name = data[1];
            newData.GameSummary = data[2];
            newData.ActionPoint = int.Parse(data[3]);
            newData.GameDuration = float.Parse(data[4]);
            newData.OtherCondition = new Dictionary<string, KeyValuePair<string, string>>();
            // Empty entries are dropped, so an empty column gives an empty dictionary. For
            // example, "0:x2;1:x3" gives "0" → ("0","x2") and "1" → ("1","x3").
            foreach (string pair in data[5].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(':');
                // A pair without ':' gets an empty value, and text after a second ':' is dropped.
                // A repeated key keeps its last value.
                newData.OtherCondition[kv[0]] = new KeyValuePair<string, string>(kv[0], kv.Length > 1 ? kv[1] : string.Empty);
            }
            // A later row with the same ID replaces the earlier one.
            Data[data[0]] = newData;
        }
    }
}
