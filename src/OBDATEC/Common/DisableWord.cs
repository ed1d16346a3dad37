using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 聊天禁用字資料 (words masked in chat and on the message board).
    /// </summary>
    public class DisableWord : BaseData<int, DisableWord>
    {
        /// <summary>
        /// 禁用字
        /// </summary>
        public string word { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 2);
        }

        protected void UnitParser(string[] data)
        {
            DisableWord newData = new DisableWord();
            newData.word = data[1];
            Data[int.Parse(data[0])] = newData;
        }
    }
}
