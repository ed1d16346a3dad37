/*
 * Reads rows of an ID and a ';'-separated list of numbers into Data, keyed by the ID. Rows with
 * fewer than two cells are logged and skipped by the parser.
 */
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 語音編號資料: the first voice serial of each Voice kind, in column order.
    /// </summary>
    public class VoiceData : BaseData<int, VoiceData>
    {
        public List<int> SerialRangeList { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 2);
        }

        protected void UnitParser(string[] data)
        {
            VoiceData newData = new VoiceData();
            newData.SerialRangeList = new List<int>();
            // Empty entries are kept, so an empty cell or a trailing ';' gives "" and int.Parse
            // throws.
            foreach (string serial in data[1].Split(';'))
            {
                newData.SerialRangeList.Add(int.Parse(serial));
            }
            Data[int.Parse(data[0])] = newData;
        }
    }
}
