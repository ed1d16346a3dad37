/*
 * Reads the course table into Data, keyed by ID, and records in GroupIDs the first course seen for
 * each GroupID. UnitParser runs once per row; it stores a new row and uses the static _groups set
 * to tell whether the row's group has been met yet.
 */
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 課程資料 (learning courses). GroupIDs lists the first course of each group, in file order.
    /// </summary>
    public class CourseData : BaseData<int, CourseData>
    {
        /// <summary>
        /// The first course ID of each group, in file order. Rebuilt on each load.
        /// </summary>
        public static List<int> GroupIDs = new List<int>();

        public int ID { get; private set; }
        public int GroupID { get; private set; }
        public int CourseLV { get; private set; }
        public int AnimationType { get; private set; }
        public int Minute { get; private set; }
        public int ConsumeID { get; private set; }
        public int ConsumeNum { get; private set; }
        public int Exp { get; private set; }
        public int WairrorExp { get; private set; }
        public int MagicExp { get; private set; }
        public int BattleExp { get; private set; }
        public int HeathExp { get; private set; }
        public int SaviorExp { get; private set; }
        public int CommonExp { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            // Load empties only Data, so both GroupIDs and _groups are cleared here. A stale
            // _groups would leave GroupIDs empty after a reload, since every group would already
            // count as seen.
            GroupIDs.Clear();
            _groups.Clear();
            TxtFileParser.Parse(streamData, 1, UnitParser, 14);
        }

        protected void UnitParser(string[] data)
        {
            CourseData newData = new CourseData();
            newData.ID = int.Parse(data[0]);
            newData.GroupID = int.Parse(data[1]);
            newData.CourseLV = int.Parse(data[2]);
            newData.AnimationType = int.Parse(data[3]);
            newData.Minute = int.Parse(data[4]);
            newData.ConsumeID = int.Parse(data[5]);
            newData.ConsumeNum = int.Parse(data[6]);
            newData.Exp = int.Parse(data[7]);
            newData.WairrorExp = int.Parse(data[8]);
            newData.MagicExp = int.Parse(data[9]);
            newData.BattleExp = int.Parse(data[10]);
            newData.HeathExp = int.Parse(data[11]);
            newData.SaviorExp = int.Parse(data[12]);
            newData.CommonExp = int.Parse(data[13]);
            Data[newData.ID] = newData;
            // Rows (101, group 1), (102, group 1) and (201, group 2) give GroupIDs [101, 201].
            // "First" means file order, not lowest CourseLV.
            if (!_groups.Contains(newData.GroupID))
            {
                _groups.Add(newData.GroupID);
                GroupIDs.Add(newData.ID);
            }
        }

        /// <summary>
        /// Holds the group IDs already met during the current load; only UnitParser reads and fills
        /// it.
        /// </summary>
        static HashSet<int> _groups = new HashSet<int>();
    }
}
