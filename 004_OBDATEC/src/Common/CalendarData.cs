using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 活動行事曆資料 (calendar table); columns follow CalendarDataType.
    /// Nothing reads a column past the key, so each row keeps only its key.
    /// </summary>
    public class CalendarData : BaseData<int, CalendarData>
    {
        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)CalendarDataType.CalendarDataCount);
        }

        protected void UnitParser(string[] data)
        {
            Data[int.Parse(data[(int)CalendarDataType.CalendarID])] = new CalendarData();
        }
    }
}
