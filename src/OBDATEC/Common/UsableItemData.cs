/*
 * Loads the usable-item table into Data by ID and records each ID in AllItemTypes as a UsableItem.
 * Parsing runs with checkColumns off, so every non-blank row after the header reaches UnitParser
 * unchecked. Each cell read by index must exist. Each numeric cell must parse as an int, or the
 * exception ends the load at that row. The 0/1-style columns are kept as ints, not converted to
 * bool.
 */
using System.IO;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Usable item table; columns as UsableItemDataParam.
    /// </summary>
    public class UsableItemData : BaseData<int, UsableItemData>
    {
        public int ID { get; private set; }
        public string Name { get; private set; }
        public string Icon { get; private set; }
        public int Quality { get; private set; }
        public int FilterType { get; private set; }
        public int IsUseAtStorageOrKnapsack { get; private set; }
        public int IsMoveToShortCut { get; private set; }
        public int IsThrow { get; private set; }
        public int MoneyValue { get; private set; }
        public int ItemBound { get; private set; }
        public int EnhanceExp { get; private set; }
        public int SkillID { get; private set; }

        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                // A null stream is only logged; TxtFileParser.Parse then returns at once, so the
                // load adds nothing.
                CommonLogger.Error("[UsableItemData.FileParser] Stream is Null");
            }

            // With checkColumns false, UsableItemDataParam.Count is passed but never compared with
            // row length.
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)UsableItemDataParam.Count, false);
        }

        protected void UnitParser(string[] data)
        {
            UsableItemData item = new UsableItemData();
            item.ID = int.Parse(data[(int)UsableItemDataParam.ID]);
            item.Name = data[(int)UsableItemDataParam.Name];
            item.Icon = data[(int)UsableItemDataParam.Icon];
            item.Quality = int.Parse(data[(int)UsableItemDataParam.Quality]);
            item.FilterType = int.Parse(data[(int)UsableItemDataParam.FilterType]);
            item.IsUseAtStorageOrKnapsack = int.Parse(data[(int)UsableItemDataParam.IsUseAtStorageOrKnapsack]);
            item.IsMoveToShortCut = int.Parse(data[(int)UsableItemDataParam.IsMoveToShortCut]);
            item.IsThrow = int.Parse(data[(int)UsableItemDataParam.IsThrow]);
            item.MoneyValue = int.Parse(data[(int)UsableItemDataParam.MoneyValue]);
            item.ItemBound = int.Parse(data[(int)UsableItemDataParam.ItemBound]);
            item.EnhanceExp = int.Parse(data[(int)UsableItemDataParam.EnhanceExp]);
            item.SkillID = int.Parse(data[(int)UsableItemDataParam.SkillID]);
            // A duplicate ID replaces the earlier item in Data.
            Data[item.ID] = item;
            AllItemTypes.Add(item.ID, (int)global::OBDATEC.Protocol.ItemType.UsableItem);
        }
    }
}
