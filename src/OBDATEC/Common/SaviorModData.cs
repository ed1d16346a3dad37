using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 救世模式資料: the buffs that mark a savior. BuffData lists every buff ID of the table.
    /// </summary>
    public class SaviorModData : BaseData<int, SaviorModData>
    {
        /// <summary>
        /// Buff IDs of all rows, rebuilt on each load.
        /// </summary>
        public static List<int> BuffData = new List<int>();

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            BuffData.Clear();
            TxtFileParser.Parse(streamData, 1, UnitParser, 2);
        }

        protected void UnitParser(string[] data)
        {
            SaviorModData newData = new SaviorModData();
            Data[int.Parse(data[0])] = newData;
            BuffData.Add(int.Parse(data[1]));
        }
    }
}
