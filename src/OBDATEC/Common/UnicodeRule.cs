using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 字元規則資料 (unicode rule table).
    /// Nothing reads a column past the key, so each row keeps only its key.
    /// </summary>
    public class UnicodeRule : BaseData<string, UnicodeRule>
    {
        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 1);
        }

        protected void UnitParser(string[] data)
        {
            Data[data[0]] = new UnicodeRule();
        }
    }
}
