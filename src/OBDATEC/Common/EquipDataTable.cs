/*
 * Turns each equipment row into an EquipData keyed by its ID, reading columns by their
 * EquipDataParam index, and records each ID as an equip item in AllItemTypes. Reforge cells
 * between ReforgeAttrStart and EnhanceGroup become a name-to-value map. The combat columns from
 * HP_MAX to ELEMENT_DAMAGE become a map keyed by enum name, and the enchant group/weight pairs
 * become a WeightedDataList. Every cell that int.Parse reads must hold an integer, or parsing
 * throws.
 */
using System.Collections.Generic;
using System.IO;
using Common;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Equipment table; columns as EquipDataParam. Reforge attribute cells hold "ATTR:value" ("0"
    /// for none); combat attributes are keyed by their EquipDataParam name.
    /// </summary>
    public class EquipData : BaseData<int, EquipData>
    {
        public int ID { get; private set; }
        public string Name { get; private set; }
        public int SelectType { get; private set; }
        public int FilterValue { get; private set; }
        public int Quality { get; private set; }
        public int EquipPos { get; private set; }
        /// <summary>
        /// This is an alias of EquipPos; both return the same column value.
        /// </summary>
        public int EquipPosType { get { return EquipPos; } }
        public int MoneyValue { get; private set; }
        public int LevelLimit { get; private set; }
        public int MaxQuality { get; private set; }
        public int CareerLimit { get; private set; }
        public int EquipLevelLimit { get; private set; }
        public int ReforgeNum { get; private set; }
        public Dictionary<string, int> ReforgeCombatAttrData { get; private set; }
        public int EnhanceGroup { get; private set; }
        public int EnhanceAccessoryKind { get; private set; }
        public Dictionary<string, int> CombatAttrData { get; private set; }
        public int EnchantNum { get; private set; }
        /// <summary>
        /// The enchant groups this item may roll, with their weights.
        /// </summary>
        public WeightedDataList EnchantData { get; private set; }
        public int EnchantMoney { get; private set; }
        public int EnchantItemID { get; private set; }
        public int EnchantItemNum { get; private set; }
        public int EnchantLVLimit { get; private set; }
        public int EnchantInitID { get; private set; }
        public int EnchantInitLV { get; private set; }
        public int IsThrow { get; private set; }

        protected override void FileParser(Stream streamData)
        {
            // A null stream is only logged here, and the parse call below still runs with it.
            if (streamData == null)
            {
                CommonLogger.Error("[EquipData.FileParser] Stream is Null");
            }

            TxtFileParser.Parse(streamData, 1, UnitParser, (int)EquipDataParam.Count);
        }

        protected void UnitParser(string[] data)
        {
            EquipData equip = new EquipData();
            equip.ID = int.Parse(data[(int)EquipDataParam.ID]);
            equip.Name = data[(int)EquipDataParam.Name];
            equip.SelectType = int.Parse(data[(int)EquipDataParam.SelectType]);
            equip.FilterValue = int.Parse(data[(int)EquipDataParam.FilterValue]);
            equip.Quality = int.Parse(data[(int)EquipDataParam.Quality]);
            equip.EquipPos = int.Parse(data[(int)EquipDataParam.EquipPos]);
            equip.MoneyValue = int.Parse(data[(int)EquipDataParam.MoneyValue]);
            equip.LevelLimit = int.Parse(data[(int)EquipDataParam.LevelLimit]);
            equip.MaxQuality = int.Parse(data[(int)EquipDataParam.MaxQuality]);
            equip.CareerLimit = int.Parse(data[(int)EquipDataParam.CareerLimit]);
            equip.EquipLevelLimit = int.Parse(data[(int)EquipDataParam.EquipLevelLimit]);
            equip.ReforgeNum = int.Parse(data[(int)EquipDataParam.ReforgeNum]);
            equip.ReforgeCombatAttrData = new Dictionary<string, int>();
            // The loop stops before the EnhanceGroup column, so every column in that span is
            // treated as a reforge cell.
            for (int i = (int)EquipDataParam.ReforgeAttrStart; i < (int)EquipDataParam.EnhanceGroup; i++)
            {
                // Example: "HP_MAX:15" gives ReforgeCombatAttrData["HP_MAX"] = 15. "0" splits into
                // one part and is skipped, while a value part that isn't an integer throws.
                string[] attr = data[i].Split(':');
                if (attr.Length == 2)
                {
                    equip.ReforgeCombatAttrData[attr[0]] = int.Parse(attr[1]);
                }
            }
            equip.EnhanceGroup = int.Parse(data[(int)EquipDataParam.EnhanceGroup]);
            equip.EnhanceAccessoryKind = int.Parse(data[(int)EquipDataParam.EnhanceKind]);
            equip.CombatAttrData = new Dictionary<string, int>();
            // The loop steps through every integer from HP_MAX to ELEMENT_DAMAGE and reads the
            // column at that index. The key is the enum name, or the bare number if an integer in
            // between has no name.
            for (EquipDataParam attr = EquipDataParam.HP_MAX; attr <= EquipDataParam.ELEMENT_DAMAGE; attr++)
            {
                equip.CombatAttrData[attr.ToString()] = int.Parse(data[(int)attr]);
            }
            equip.EnchantNum = int.Parse(data[(int)EquipDataParam.EnchantNum]);
            List<WeightedData> enchants = new List<WeightedData>();
            // Columns alternate between group and weight, so each pair starts at EnchantGroup1 and
            // the step is 2, up to and including EnchantGroup4. Example: cells 5, 30, 0, 0 give
            // one entry with Content 5 and Weight 30.
            for (int i = (int)EquipDataParam.EnchantGroup1; i <= (int)EquipDataParam.EnchantGroup4; i += 2)
            {
                // A group of 0 skips the pair, so its weight cell is never parsed.
                if (int.Parse(data[i]) != 0)
                {
                    enchants.Add(new WeightedData() { Content = int.Parse(data[i]), Weight = int.Parse(data[i + 1]) });
                }
            }
            // The list is built even when no group is set, so EnchantData is not null after a row
            // loads.
            equip.EnchantData = new WeightedDataList(enchants);
            equip.EnchantMoney = int.Parse(data[(int)EquipDataParam.EnchantMoney]);
            equip.EnchantItemID = int.Parse(data[(int)EquipDataParam.EnchantItemID]);
            equip.EnchantItemNum = int.Parse(data[(int)EquipDataParam.EnchantItemNum]);
            equip.EnchantLVLimit = int.Parse(data[(int)EquipDataParam.EnchantLVLimit]);
            equip.EnchantInitID = int.Parse(data[(int)EquipDataParam.EnchantInit]);
            equip.EnchantInitLV = int.Parse(data[(int)EquipDataParam.EnchantInitLV]);
            equip.IsThrow = int.Parse(data[(int)EquipDataParam.IsThrow]);
            // A repeated ID replaces the earlier row in Data.
            Data[equip.ID] = equip;
            // Registers the ID under ItemType.Equip in AllItemTypes alongside Data.
            AllItemTypes.Add(equip.ID, (int)global::OBDATEC.Protocol.ItemType.Equip);
        }
    }
}
