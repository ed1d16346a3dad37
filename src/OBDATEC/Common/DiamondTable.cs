/*
 * Loads the diamond purchase table: each row becomes a DiamondTable keyed by its column-0 product
 * ID, with price, sort, reset and buy-limit settings and a reward map parsed from column 9.
 * Version is reset to 0 before parsing and then raised to the largest column-10 value seen, so it
 * reflects only the latest load.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 鑽石購買資料, keyed by store product ID. Version is the highest row version; the client sends it
    /// to ask for a newer table.
    /// </summary>
    public class DiamondTable : BaseData<string, DiamondTable>
    {
        /// <summary>
        /// Column 7 is cast straight to this enum, so a number outside 0 to 2 is kept as an unnamed
        /// value rather than rejected.
        /// </summary>
        public enum BuyLimitType
        {
            None = 0,
            EveryMonth = 1,
            Total = 2,
        }

        public static long Version;

        public string AppleID { get; private set; }
        public string TitleID { get; private set; }
        public string Icon { get; private set; }
        public int OriginalPrice { get; private set; }
        public float SortIndex { get; private set; }
        public bool IsReset { get; private set; }
        public BuyLimitType DataBuyLimitType { get; private set; }
        public int BuyLimit { get; private set; }
        /// <summary>
        /// What a purchase gives, count by item kind; the column holds kind:count pairs split by
        /// ';'.
        /// </summary>
        public Dictionary<int, Reward> Dict { get; private set; }

        public class Reward
        {
            public int Cnt;
        }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            // Resetting first lets a reload lower Version as well as raise it.
            Version = 0;
            TxtFileParser.Parse(streamData, 1, UnitParser, 12);
        }

        protected void UnitParser(string[] data)
        {
            DiamondTable newData = new DiamondTable();
            newData.AppleID = data[1];
            newData.TitleID = data[2];
            newData.Icon = data[3];
            newData.OriginalPrice = int.Parse(data[4]);
            newData.SortIndex = float.Parse(data[5]);
            // Any nonzero number counts as true.
            newData.IsReset = int.Parse(data[6]) != 0;
            newData.DataBuyLimitType = (BuyLimitType)int.Parse(data[7]);
            newData.BuyLimit = int.Parse(data[8]);
            newData.Dict = new Dictionary<int, Reward>();
            // Example: "1:100;2:5;" gives Dict[1].Cnt = 100 and Dict[2].Cnt = 5, and the trailing
            // empty entry is dropped. A repeated kind keeps its last count, and a pair without ':'
            // fails at kv[1].
            foreach (string pair in data[9].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(':');
                newData.Dict[int.Parse(kv[0])] = new Reward { Cnt = int.Parse(kv[1]) };
            }
            Version = Math.Max(Version, long.Parse(data[10]));
            // A repeated product ID replaces the earlier row.
            Data[data[0]] = newData;
        }
    }
}
