using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 商城篩選資料 (shopping filter table).
    /// Nothing reads a column past the key, so each row keeps only its key.
    /// </summary>
    public class ShoppingFilter : BaseData<string, ShoppingFilter>
    {
        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 1);
        }

        protected void UnitParser(string[] data)
        {
            Data[data[0]] = new ShoppingFilter();
        }
    }
}
