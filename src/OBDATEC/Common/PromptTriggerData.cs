using System;
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 提示觸發資料: when a mission's mini standing paint shows, keyed by mission ID.
    /// </summary>
    public class PromptTriggerData : BaseData<int, PromptTriggerData>
    {
        public int ID { get; private set; }
        /// <summary>
        /// 1: when the mission in Conditions[0] becomes available; 2: when it is complete.
        /// </summary>
        public int TriggerType { get; private set; }
        public int MiniStandingPaintID { get; private set; }
        /// <summary>
        /// Condition values split by ';' in the file; each pair's Key is its position.
        /// </summary>
        public List<KeyValuePair<int, int>> Conditions { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 4);
        }

        protected void UnitParser(string[] data)
        {
            PromptTriggerData newData = new PromptTriggerData();
            newData.ID = int.Parse(data[0]);
            newData.TriggerType = int.Parse(data[1]);
            newData.MiniStandingPaintID = int.Parse(data[2]);
            newData.Conditions = new List<KeyValuePair<int, int>>();
            string[] values = data[3].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < values.Length; i++)
            {
                newData.Conditions.Add(new KeyValuePair<int, int>(i, int.Parse(values[i])));
            }
            Data[newData.ID] = newData;
        }
    }
}
