/*
 * Loads enchant groups from a text table into the static DataDict, with one weighted list of
 * enchant IDs per group ID. FileParser empties DataDict and then passes each row to UnitParser,
 * which reads a group ID followed by up to GROUPNUM (enchant ID, weight) pairs.
 */
using System.Collections.Generic;
using System.IO;
using Common;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    public class EnchantGroup : BaseData<int, EnchantGroup>
    {
        /// <summary>
        ///     根據武器品質，決定該武器有那幾種附魔可能性 
        /// </summary>
        public static Dictionary<int, WeightedDataList> DataDict = new Dictionary<int, WeightedDataList>();

        public static int GROUPNUM = 10; // 每一個群組成多個權重項目，最高度數量

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[EnchantGroup.FileParser] Stream is Null");
            }

            DataDict.Clear();

            // The column count of 21 is one group-ID column plus GROUPNUM (10) pairs of two
            // columns each.
            TxtFileParser.Parse(streamData, 1, UnitParser, 21);
        }

        protected void UnitParser(string[] data)
        {
            var i = 0;
            var groupId = int.Parse(data[i++]);
            var weightedDataList = new List<WeightedData>();
            for (int j = 0; j < GROUPNUM; j++)
            {
                var enchantId = int.Parse(data[i++]);
                var enchantWeight = int.Parse(data[i++]);

                // A zero enchant ID ends the group early, but its weight column is parsed first,
                // so it must still hold an integer. For example, a row "5,101,30,102,70,0,0,…"
                // gives group 5 two entries.
                if (enchantId == 0)
                {
                    break;
                }

                weightedDataList.Add(new WeightedData() { Content = enchantId, Weight = enchantWeight });
            }

            // Dictionary.Add throws on a repeated group ID.
            DataDict.Add(groupId, new WeightedDataList(weightedDataList));
        }
    }
}
