using System;
using System.IO;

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
        public int CurrencyType { get; private set; }
        public int CurrencyValue { get; private set; }
        /// <summary>
        /// Sale price; 0 when not on sale.
        /// </summary>
        public int CurrencyValue_sales { get; private set; }
        public int GoodsCount { get; private set; }
        public int GroupNum { get; private set; }
        public string GitfBoxLanguageID { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            Version = 0;
            TxtFileParser.Parse(streamData, 1, UnitParser, 13);
        }

        protected void UnitParser(string[] data)
        {
            MallTable newData = new MallTable();
            newData.ID = int.Parse(data[0]);
            newData.Page = int.Parse(data[1]);
            newData.FilterData = int.Parse(data[2]);
            newData.CurrencyType = int.Parse(data[3]);
            newData.CurrencyValue = int.Parse(data[4]);
            newData.CurrencyValue_sales = int.Parse(data[5]);
            newData.GoodsCount = int.Parse(data[6]);
            newData.GroupNum = int.Parse(data[7]);
            newData.GitfBoxLanguageID = data[8];
            Version = Math.Max(Version, long.Parse(data[9]));
            Data[newData.ID] = newData;
        }
    }
}
