/*
 * Loads skill damage rows into Data, keyed by the ID column, with SkillDamageDataIndex giving
 * every column position. Casting time, cooldown and SP cost stay as formula text. HP cost, self
 * buff, damage bounds, recovery and the damage display settings are parsed into numbers or an
 * enum.
 */
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 技能傷害資料; columns follow SkillDamageDataIndex. Time, cost and range columns are formula text
    /// for SkillCommon.FindParam.
    /// </summary>
    public class SkillDamageData : BaseData<int, SkillDamageData>
    {
        public int GroupID { get; private set; }
        public string CastingTime { get; private set; }
        public string CDTime { get; private set; }
        public string ConsumeSP { get; private set; }
        /// <summary>
        /// Unlike the SP cost, the HP cost is a plain integer, so a formula in its column makes
        /// int.Parse throw.
        /// </summary>
        public int ConsumeHP { get; private set; }
        public int SelfBuffID { get; private set; }
        public int SelfBuffProb { get; private set; }
        /// <summary>
        /// Flat damage is a min and max integer pair, alongside a float percentage pair; both pairs
        /// are stored exactly as written in the table.
        /// </summary>
        public int MinMainDamage { get; private set; }
        public int MaxMainDamage { get; private set; }
        public float MinMainDamagePercent { get; private set; }
        public float MaxMainDamagePercent { get; private set; }
        public int HPRecover { get; private set; }
        public int HPRecoverPercent { get; private set; }
        public SkillDamageShowType DamageShowType { get; private set; }
        public int DamageShowPara1 { get; private set; }
        public int DamageShowPara2 { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            // TheLast, the enum's final member, is the column count given to the parser.
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)SkillDamageDataIndex.TheLast);
        }

        protected void UnitParser(string[] data)
        {
            SkillDamageData newData = new SkillDamageData();
            newData.GroupID = int.Parse(data[(int)SkillDamageDataIndex.GroupID]);
            newData.CastingTime = data[(int)SkillDamageDataIndex.CastingTime];
            newData.CDTime = data[(int)SkillDamageDataIndex.CDTime];
            newData.ConsumeSP = data[(int)SkillDamageDataIndex.ConsumeSP];
            newData.ConsumeHP = int.Parse(data[(int)SkillDamageDataIndex.ConsumeHP]);
            newData.SelfBuffID = int.Parse(data[(int)SkillDamageDataIndex.SelfBuffID]);
            newData.SelfBuffProb = int.Parse(data[(int)SkillDamageDataIndex.SelfBuffProb]);
            newData.MinMainDamage = int.Parse(data[(int)SkillDamageDataIndex.MinMainDamage]);
            newData.MaxMainDamage = int.Parse(data[(int)SkillDamageDataIndex.MaxMainDamage]);
            newData.MinMainDamagePercent = float.Parse(data[(int)SkillDamageDataIndex.MinMainDamagePercent]);
            newData.MaxMainDamagePercent = float.Parse(data[(int)SkillDamageDataIndex.MaxMainDamagePercent]);
            newData.HPRecover = int.Parse(data[(int)SkillDamageDataIndex.HPRecover]);
            newData.HPRecoverPercent = int.Parse(data[(int)SkillDamageDataIndex.HPRecoverPercent]);
            // The cast accepts any integer, so a number with no named SkillDamageShowType member
            // still loads as that raw enum value.
            newData.DamageShowType = (SkillDamageShowType)int.Parse(data[(int)SkillDamageDataIndex.DamageShowType]);
            newData.DamageShowPara1 = int.Parse(data[(int)SkillDamageDataIndex.DamageShowPara1]);
            newData.DamageShowPara2 = int.Parse(data[(int)SkillDamageDataIndex.DamageShowPara2]);
            // The ID keys the row but is not kept on it, and a repeated ID replaces the earlier
            // row.
            Data[int.Parse(data[(int)SkillDamageDataIndex.ID])] = newData;
        }
    }
}
