using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 怪物屬性資料 (monster attribute table).
    /// Nothing reads a column past the key, so each row keeps only its key.
    /// </summary>
    public class MobAttributeData : BaseData<int, MobAttributeData>
    {
        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 1);
        }

        protected void UnitParser(string[] data)
        {
            Data[int.Parse(data[0])] = new MobAttributeData();
        }
    }
}
