using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 系統訊息資料 (system message table).
    /// Nothing reads a column past the key, so each row keeps only its key.
    /// </summary>
    public class MessageData : BaseData<int, MessageData>
    {
        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 1);
        }

        protected void UnitParser(string[] data)
        {
            Data[int.Parse(data[0])] = new MessageData();
        }
    }
}
