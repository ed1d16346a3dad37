/*
 * Loads an icon table in which each row's ten columns are kept as raw strings, keyed by the first
 * column in the shared Data table. FileParser hands the stream to TxtFileParser.Parse with
 * UnitParser as the row handler.
 */
using System;
using System.IO;
using OBDATEC;

namespace OBDATEC.Common
{

    public class Icontable : BaseData<string, Icontable>
    {
        private string _id;
        private string _iconid;
        private string _rimid;
        private string _value01;
        private string _value02;
        private string _value03;
        private string _value04;
        private string _value05;
        private string _value06;
        private string _value07;

        public string ID { get { return _id; } private set { _id = value; } }
        public string IconID { get { return _iconid; } private set { _iconid= value; } }
        public string RimID { get { return _rimid; } private set { _rimid = value; } }
        public string Value01 { get { return _value01; } private set { _value01 = value; } }
        public string Value02 { get { return _value02; } private set { _value02 = value; } }
        public string Value03 { get { return _value03; } private set { _value03 = value; } }
        public string Value04 { get { return _value04; } private set { _value04 = value; } }
        public string Value05 { get { return _value05; } private set { _value05 = value; } }
        public string Value06 { get { return _value06; } private set { _value06 = value; } }
        public string Value07 { get { return _value07; } private set { _value07 = value; } }

        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 10, false);
        }

        protected void UnitParser(string[] data)
        {
            // Columns map by position. Column 0 is the key, 1 and 2 go to IconID and RimID, and 3
            // through 9 go to Value01 to Value07. None are converted to numbers.
            Icontable itemData = new Icontable();
            itemData.ID = data[0];
            itemData.IconID = data[1];
            itemData.RimID = data[2];
            itemData.Value01 = data[3];
            itemData.Value02 = data[4];
            itemData.Value03 = data[5];
            itemData.Value04 = data[6];
            itemData.Value05 = data[7];
            itemData.Value06 = data[8];
            itemData.Value07 = data[9];
            // Unlike the skill and quest tables, which keep or overwrite duplicates, a repeated ID
            // here is logged and then thrown. The exception leaves UnitParser before Data.Add, so
            // the duplicate is never stored.
            if (Data.ContainsKey(itemData.ID))
            {
                var errorMsg =
                    "Repeated ItemID = "
                    + itemData.ID;
                Zenlebex.Framework.Logging.CommonLogger.Error(errorMsg);
                throw new Exception(errorMsg);
            }

            Data.Add(itemData.ID, itemData);
        }
    }
}
