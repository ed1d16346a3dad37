using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 怪物配置資料 (mob order set table).
    /// Nothing reads a column past the key, so each row keeps only its key.
    /// </summary>
    public class MobOrderSet : BaseData<int, MobOrderSet>
    {
        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 1);
        }

        protected void UnitParser(string[] data)
        {
            Data[int.Parse(data[0])] = new MobOrderSet();
        }
    }
}
