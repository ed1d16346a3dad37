using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 系統提示劇情資料 (prompt cue table); columns follow DramaCurParseType.
    /// Nothing reads a column past the key, so each row keeps only its key.
    /// </summary>
    public class DramaCueData : BaseData<int, DramaCueData>
    {
        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)DramaCurParseType.ParseTypeCount);
        }

        protected void UnitParser(string[] data)
        {
            Data[int.Parse(data[(int)DramaCurParseType.CueID])] = new DramaCueData();
        }
    }
}
