/*
 * Loads the reforge table into Data, one row per reforge count. Each row is read at
 * ReforgeDataParam column indices into level limit, item ID, item number, rate and
 * ProbItemNumAllowed, then stored under its Times value.
 */
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 重鑄資料 by reforge count; columns follow ReforgeDataParam.
    /// </summary>
    public class ReforgeData : BaseData<int, ReforgeData>
    {
        public int LevelLimit { get; private set; }
        public int ItemID { get; private set; }
        public int ItemNum { get; private set; }
        public int Rate { get; private set; }
        public int ProbItemNumAllowed { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            // The column count given to the parser is one past the Money index, so Money is
            // treated as the last column.
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)ReforgeDataParam.Money + 1);
        }

        protected void UnitParser(string[] data)
        {
            ReforgeData newData = new ReforgeData();
            newData.LevelLimit = int.Parse(data[(int)ReforgeDataParam.LevelLimit]);
            newData.ItemID = int.Parse(data[(int)ReforgeDataParam.ItemID]);
            newData.ItemNum = int.Parse(data[(int)ReforgeDataParam.ItemNum]);
            newData.Rate = int.Parse(data[(int)ReforgeDataParam.Rate]);
            newData.ProbItemNumAllowed = int.Parse(data[(int)ReforgeDataParam.ProbItemNumAllowed]);
            // Times keys the row but is not kept on it, and a repeated Times value overwrites the
            // earlier row.
            Data[int.Parse(data[(int)ReforgeDataParam.Times])] = newData;
        }
    }
}
