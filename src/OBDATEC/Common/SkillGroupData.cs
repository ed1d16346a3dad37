/*
 * Loads skill groups into Data, keyed by SkillGroupID. Each group gets a career limit, faction,
 * exclusive flag and order, read at SkillGroupDataType positions, and SkillGroupDataCount sets the
 * column count.
 */
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 技能組資料; columns follow SkillGroupDataType.
    /// </summary>
    public class SkillGroupData : BaseData<int, SkillGroupData>
    {
        public int CareerLimit { get; private set; }
        public int FactionID { get; private set; }
        public bool IsExclusive { get; private set; }
        public int Order { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)SkillGroupDataType.SkillGroupDataCount);
        }

        protected void UnitParser(string[] data)
        {
            SkillGroupData newData = new SkillGroupData();
            newData.CareerLimit = int.Parse(data[(int)SkillGroupDataType.CareerLimit]);
            newData.FactionID = int.Parse(data[(int)SkillGroupDataType.FactionID]);
            // Any nonzero number counts as exclusive: "1" and "2" both give true, "0" gives false,
            // and non-numeric text throws.
            newData.IsExclusive = int.Parse(data[(int)SkillGroupDataType.IsExclusive]) != 0;
            newData.Order = int.Parse(data[(int)SkillGroupDataType.Order]);
            // The group ID keys the row without being kept on it, and a repeated SkillGroupID
            // replaces the earlier row.
            Data[int.Parse(data[(int)SkillGroupDataType.SkillGroupID])] = newData;
        }
    }
}
