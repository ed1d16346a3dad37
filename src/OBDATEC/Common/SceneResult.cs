using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 關卡結算資料 (scene result table).
    /// Nothing reads a column past the key, so each row keeps only its key.
    /// </summary>
    public class SceneResult : BaseData<int, SceneResult>
    {
        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 1);
        }

        protected void UnitParser(string[] data)
        {
            Data[int.Parse(data[0])] = new SceneResult();
        }
    }
}
