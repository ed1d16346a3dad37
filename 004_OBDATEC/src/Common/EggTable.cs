using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 扭蛋內容資料 (capsule contents), keyed by mall goods ID. Prob[0] is the chance in ten-thousandths.
    /// </summary>
    public class EggTable : BaseData<int, EggTable>
    {
        public class EggItem
        {
            public int ID;
            public int[] Prob;
        }

        /// <summary>
        /// The capsule's items by item ID, in file order.
        /// </summary>
        public Dictionary<int, EggItem> ItemList { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 4);
        }

        protected void UnitParser(string[] data)
        {
            EggTable newData = new EggTable();
            int id = int.Parse(data[0]);
            EggItem item = new EggItem();
            item.ID = int.Parse(data[1]);
            item.Prob = TableColumn.ParseIDList(data[2]).ToArray();
            if (!Data.ContainsKey(id))
            {
                newData.ItemList = new Dictionary<int, EggItem>();
                Data[id] = newData;
            }
            Data[id].ItemList[item.ID] = item;
        }
    }
}
