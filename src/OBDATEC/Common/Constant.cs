/*
 * Reads named constants into Data, keyed by the first column's text. UnitParser turns columns 1 to
 * 8 into ints and keeps columns 9 to 16 as text, so each row needs at least 17 columns.
 */
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 常數資料, keyed by name. Value01 to Value08 are numbers, Value09 to Value16 text (colour tags,
    /// effect names).
    /// </summary>
    public class Constant : BaseData<string, Constant>
    {
        public int Value01 { get; private set; }
        public int Value02 { get; private set; }
        public int Value03 { get; private set; }
        public int Value04 { get; private set; }
        public int Value05 { get; private set; }
        public int Value06 { get; private set; }
        public int Value07 { get; private set; }
        public int Value08 { get; private set; }
        public string Value09 { get; private set; }
        public string Value10 { get; private set; }
        public string Value11 { get; private set; }
        public string Value12 { get; private set; }
        public string Value13 { get; private set; }
        public string Value14 { get; private set; }
        public string Value15 { get; private set; }
        public string Value16 { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 17);
        }

        protected void UnitParser(string[] data)
        {
            Constant newData = new Constant();
            // int.Parse throws on an empty or non-numeric cell, so all eight number columns of
            // every row must hold an integer.
            newData.Value01 = int.Parse(data[1]);
            newData.Value02 = int.Parse(data[2]);
            newData.Value03 = int.Parse(data[3]);
            newData.Value04 = int.Parse(data[4]);
            newData.Value05 = int.Parse(data[5]);
            newData.Value06 = int.Parse(data[6]);
            newData.Value07 = int.Parse(data[7]);
            newData.Value08 = int.Parse(data[8]);
            // Text columns are stored unconverted, with no check made on them.
            newData.Value09 = data[9];
            newData.Value10 = data[10];
            newData.Value11 = data[11];
            newData.Value12 = data[12];
            newData.Value13 = data[13];
            newData.Value14 = data[14];
            newData.Value15 = data[15];
            newData.Value16 = data[16];
            // Names are keys under the default, case-sensitive string comparer. A repeated name
            // keeps the last row.
            Data[data[0]] = newData;
        }
    }
}
