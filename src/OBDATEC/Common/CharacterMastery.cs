/*
 * Reads the mastery table into Data, keyed by the first column, and groups row IDs by FamilyID in
 * GroupIDs. UnitParser runs once per row, builds a new row from columns 0 to 11 and adds its ID to
 * its family's list.
 */
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 專精資料 (character mastery). GroupIDs lists the rows of each family, in file order.
    /// </summary>
    public class CharacterMastery : BaseData<int, CharacterMastery>
    {
        /// <summary>
        /// Row IDs by family ID, in file order. Rebuilt on each load.
        /// </summary>
        public static Dictionary<int, List<int>> GroupIDs = new Dictionary<int, List<int>>();

        public int FamilyID { get; private set; }
        public int LV { get; private set; }
        /// <summary>
        /// 職業: 1 warrior, 2 mage, 3 either.
        /// </summary>
        public int Job { get; private set; }
        public int AttributeType { get; private set; }
        public int AttributeValue { get; private set; }
        public int EffectCourseID1 { get; private set; }
        public int EffectCourseID2 { get; private set; }
        public int BattleExp { get; private set; }
        public int CommonExp { get; private set; }
        public int HeathExp { get; private set; }
        public int SaviorExp { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            // Load empties only Data, so GroupIDs is cleared here. Without this, a reload would
            // append every ID a second time.
            GroupIDs.Clear();
            TxtFileParser.Parse(streamData, 1, UnitParser, 14);
        }

        protected void UnitParser(string[] data)
        {
            CharacterMastery newData = new CharacterMastery();
            // The ID is used only as the key and is not stored on the row.
            int id = int.Parse(data[0]);
            newData.FamilyID = int.Parse(data[1]);
            newData.LV = int.Parse(data[2]);
            newData.Job = int.Parse(data[3]);
            newData.AttributeType = int.Parse(data[4]);
            newData.AttributeValue = int.Parse(data[5]);
            newData.EffectCourseID1 = int.Parse(data[6]);
            newData.EffectCourseID2 = int.Parse(data[7]);
            newData.BattleExp = int.Parse(data[8]);
            newData.CommonExp = int.Parse(data[9]);
            newData.HeathExp = int.Parse(data[10]);
            newData.SaviorExp = int.Parse(data[11]);
            Data[id] = newData;
            if (!GroupIDs.ContainsKey(newData.FamilyID))
            {
                GroupIDs[newData.FamilyID] = new List<int>();
            }
            // Lists follow file order, not LV: rows 5 and then 3 of family 7 give [5, 3]. A
            // repeated ID is listed twice, while Data keeps only the last row.
            GroupIDs[newData.FamilyID].Add(id);
        }
    }
}
