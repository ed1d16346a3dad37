using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// One prize of a capsule: the item ID and its chance (Prob[0], in ten-thousandths).
    /// </summary>
    public class ItemUnit
    {
        public int ID;
        public int[] Prob;
    }

    /// <summary>
    /// 扭蛋內容資料 (capsule contents), keyed by mall goods ID. Prob[0] is the chance in ten-thousandths.
    /// </summary>
    public class EggTable : BaseData<int, EggTable>
    {
        /// <summary>
        /// The capsule's items by item ID, in file order.
        /// </summary>
        public Dictionary<int, ItemUnit> ItemList { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 4);
        }

        protected void UnitParser(string[] data)
        {
            EggTable newData = new EggTable();
            int id = int.Parse(data[0]);
            ItemUnit item = new ItemUnit();
            item.ID = int.Parse(data[1]);
            item.Prob = TableColumn.ParseIDList(data[2]).ToArray();
            if (!Data.ContainsKey(id))
            {
                newData.ItemList = new Dictionary<int, ItemUnit>();
                Data[id] = newData;
            }
            Data[id].ItemList[item.ID] = item;
        }
    }
}
