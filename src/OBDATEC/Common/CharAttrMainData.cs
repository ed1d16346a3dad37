/*
 * Reads character attributes per class and level and indexes each row twice: in Data under one
 * combined int key, and in DataDict by class, then level. UnitParser fills both for every row, so
 * the two hold the same objects.
 */
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 角色屬性主資料 by class and level; columns follow CharAttrMainDataIndex.
    /// </summary>
    public class CharAttrMainData : BaseData<int, CharAttrMainData>
    {
        /// <summary>
        /// Rows by class, then by level. Rebuilt on each load.
        /// </summary>
        public static Dictionary<int, Dictionary<int, CharAttrMainData>> DataDict = new Dictionary<int, Dictionary<int, CharAttrMainData>>();

        public int ActionPoint { get; private set; }
        /// <summary>
        /// Combat attributes by column name, HP_MAX to RESILIENCE.
        /// </summary>
        public Dictionary<string, int> CombatAttrData { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            // Load empties only Data, so DataDict must be cleared here, or rows from an earlier
            // load would stay after a reload.
            DataDict.Clear();
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)CharAttrMainDataIndex.TheLast);
        }

        protected void UnitParser(string[] data)
        {
            CharAttrMainData newData = new CharAttrMainData();
            int cls = int.Parse(data[(int)CharAttrMainDataIndex.Class]);
            int lv = int.Parse(data[(int)CharAttrMainDataIndex.LV]);
            newData.ActionPoint = int.Parse(data[(int)CharAttrMainDataIndex.ActionPoint]);
            newData.CombatAttrData = new Dictionary<string, int>();
            for (CharAttrMainDataIndex i = CharAttrMainDataIndex.HP_MAX; i <= CharAttrMainDataIndex.RESILIENCE; i++)
            {
                // ActionPoint has its own property, so it is kept out of CombatAttrData if it lies
                // in the HP_MAX to RESILIENCE range.
                if (i != CharAttrMainDataIndex.ActionPoint)
                {
                    newData.CombatAttrData[i.ToString()] = int.Parse(data[(int)i]);
                }
            }
            if (!DataDict.ContainsKey(cls))
            {
                DataDict[cls] = new Dictionary<int, CharAttrMainData>();
            }
            DataDict[cls][lv] = newData;
            // Class 2, level 35 gives the key 2035. The key is unique per class and level only
            // while LV is below 1000.
            Data[cls * 1000 + lv] = newData;
        }
    }
}
