using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 飾品經驗資料: the exp each level needs, by quality. DataDictExp[quality][level - 1] is the exp of
    /// that level.
    /// </summary>
    public class EquipExpData : BaseData<int, EquipExpData>
    {
        public static Dictionary<byte, List<long>> DataDictExp = new Dictionary<byte, List<long>>();

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            DataDictExp.Clear();
            TxtFileParser.Parse(streamData, 1, UnitParser, 3);
        }

        protected void UnitParser(string[] data)
        {
            EquipExpData newData = new EquipExpData();
            // Columns: quality, level, exp; levels come in order.
            byte quality = byte.Parse(data[0]);
            if (!DataDictExp.ContainsKey(quality))
            {
                DataDictExp[quality] = new List<long>();
            }
            DataDictExp[quality].Add(long.Parse(data[2]));
            Data[quality * 1000 + int.Parse(data[1])] = newData;
        }
    }
}
