/*
 * Loads skill learning rows into Data, keyed by SkillID, which each row also keeps. Column
 * positions come from SkillLearnDataParam. Career limits and prerequisite skills are ID lists
 * built by TableColumn.ParseIDList. Family, base skill, level, show order, player level and learn
 * experience requirement are integers.
 */
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 技能學習資料; columns follow SkillLearnDataParam. List columns hold IDs split by ';'.
    /// </summary>
    public class SkillLearnData : BaseData<int, SkillLearnData>
    {
        public int SkillID { get; private set; }
        public List<int> CareerLimit { get; private set; }
        public int SkillFamilyID { get; private set; }
        public int OriSkillID { get; private set; }
        public int SkillLevel { get; private set; }
        public int ShowOrder { get; private set; }
        public int PlayerLevelReq { get; private set; }
        public int SkillLearnExpReq { get; private set; }
        public List<int> SkillIDPreReq { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            // SkillIDPreReq is treated as the last column, because the parser is given one past
            // its index as the column count.
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)SkillLearnDataParam.SkillIDPreReq + 1);
        }

        protected void UnitParser(string[] data)
        {
            SkillLearnData newData = new SkillLearnData();
            newData.SkillID = int.Parse(data[(int)SkillLearnDataParam.SkillID]);
            // CareerLimit is a list rather than a single value, so one row can name several
            // careers.
            newData.CareerLimit = TableColumn.ParseIDList(data[(int)SkillLearnDataParam.CareerLimit]);
            newData.SkillFamilyID = int.Parse(data[(int)SkillLearnDataParam.SkillFamilyID]);
            newData.OriSkillID = int.Parse(data[(int)SkillLearnDataParam.OriSkillID]);
            newData.SkillLevel = int.Parse(data[(int)SkillLearnDataParam.SkillLevel]);
            newData.ShowOrder = int.Parse(data[(int)SkillLearnDataParam.ShowOrder]);
            newData.PlayerLevelReq = int.Parse(data[(int)SkillLearnDataParam.PlayerLevelReq]);
            newData.SkillLearnExpReq = int.Parse(data[(int)SkillLearnDataParam.SkillLearnExpReq]);
            newData.SkillIDPreReq = TableColumn.ParseIDList(data[(int)SkillLearnDataParam.SkillIDPreReq]);
            // A repeated SkillID replaces the earlier row, so each skill ends up with a single
            // learning row.
            Data[newData.SkillID] = newData;
        }
    }
}
