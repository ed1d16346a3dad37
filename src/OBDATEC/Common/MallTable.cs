using System;
using System.IO;
using OBDATEC.Protocol;

namespace OBDATEC.Common
{
    /// <summary>
    /// 商城資料 (mall goods), keyed by goods ID. Version is the highest row version.
    /// </summary>
    public class MallTable : BaseData<int, MallTable>
    {
        public static long Version;

        public int ID { get; private set; }
        public int Page { get; private set; }
        /// <summary>
        /// Filter bits the mall pages test with &amp;.
        /// </summary>
        public int FilterData { get; private set; }
        public PlayerAccumulatePropBase.CoinType CurrencyType { get; private set; }
        public int CurrencyValue { get; private set; }
        /// <summary>
        /// Sale price; 0 when not on sale.
        /// </summary>
        public int CurrencyValue_sales { get; private set; }
        public int GoodsCount { get; private set; }
        public int GroupNum { get; private set; }
        public string GitfBoxLanguageID { get; private set; }
        public string GoodsNameID { get; private set; }
        public string DescriptionID { get; private set; }
        public string DescriptionRuleID { get; private set; }
        /// <summary>
        /// Banner group, as a number in text.
        /// </summary>
        public string Banner { get; private set; }
        public int Icon { get; private set; }
        public string IconAtlas { get; private set; }
        /// <summary>
        /// Badge: 1 new, 2 hot, 3 limited time.
        /// </summary>
        public int SpecialLabel { get; private set; }
        /// <summary>
        /// Nonzero when the good can be bought ten at once.
        /// </summary>
        public int SkillTen { get; private set; }
        public int Sort { get; private set; }
        /// <summary>
        /// How many times one player may buy it.
        /// </summary>
        public int LimitTime { get; private set; }
        /// <summary>
        /// The item paid instead of a currency (DailyPoint goods), and how many of it.
        /// </summary>
        public int SubstituteItem { get; private set; }
        public int SubstituteCount { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            Version = 0;
            TxtFileParser.Parse(streamData, 1, UnitParser, 22);
        }

        protected void UnitParser(string[] data)
        {
            MallTable newData = new MallTable();
            newData.ID = int.Parse(data[0]);
            newData.Page = int.Parse(data[1]);
            newData.FilterData = int.Parse(data[2]);
            newData.CurrencyType = (PlayerAccumulatePropBase.CoinType)int.Parse(data[3]);
            newData.CurrencyValue = int.Parse(data[4]);
            newData.CurrencyValue_sales = int.Parse(data[5]);
            newData.GoodsCount = int.Parse(data[6]);
            newData.GroupNum = int.Parse(data[7]);
            newData.GitfBoxLanguageID = data[8];
            Version = Math.Max(Version, long.Parse(data[9]));
            newData.GoodsNameID = data[10];
            newData.DescriptionID = data[11];
            newData.DescriptionRuleID = data[12];
            newData.Banner = data[13];
            newData.Icon = int.Parse(data[14]);
            newData.IconAtlas = data[15];
            newData.SpecialLabel = int.Parse(data[16]);
            newData.SkillTen = int.Parse(data[17]);
            newData.Sort = int.Parse(data[18]);
            newData.LimitTime = int.Parse(data[19]);
            newData.SubstituteItem = int.Parse(data[20]);
            newData.SubstituteCount = int.Parse(data[21]);
            Data[newData.ID] = newData;
        }
    }
}
