using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 角色命名禁用字資料 (words not allowed in a role name).
    /// </summary>
    public class DisableWordName : BaseData<int, DisableWordName>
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
            DisableWordName newData = new DisableWordName();
            newData.word = data[1];
            Data[int.Parse(data[0])] = newData;
        }
    }
}
