/*
 * Loads the unusable-item (material) table into Data by ID and records each ID in AllItemTypes as
 * an UnusableItem. Parsing runs with checkColumns off, so every non-blank row after the header
 * reaches UnitParser. A row too short for an index it reads throws IndexOutOfRangeException and
 * ends the load.
 */
using System.IO;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Unusable item (material) table; columns as UnUsableItemDataParam.
    /// </summary>
    public class UnUsableItemData : BaseData<int, UnUsableItemData>
    {
        public int ID { get; private set; }
        public string Name { get; private set; }
        public int Quality { get; private set; }
        public int FilterType { get; private set; }
        public int IsThrow { get; private set; }
        public int MoneyValue { get; private set; }
        public int ItemBound { get; private set; }
        public int EnhanceExp { get; private set; }

        protected override void FileParser(Stream streamData)
        {
            // A null stream is only logged; TxtFileParser.Parse then returns at once, so the load
            // adds nothing.
            if (streamData == null)
            {
                CommonLogger.Error("[UnUsableItemData.FileParser] Stream is Null");
            }

            // With checkColumns false, this column count is never compared with row length.
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)UnUsableItemDataParam.TimeItemParams + 1, false);
        }

        protected void UnitParser(string[] data)
        {
            UnUsableItemData item = new UnUsableItemData();
            item.ID = int.Parse(data[(int)UnUsableItemDataParam.ID]);
            item.Name = data[(int)UnUsableItemDataParam.Name];
            item.Quality = int.Parse(data[(int)UnUsableItemDataParam.Quality]);
            item.FilterType = int.Parse(data[(int)UnUsableItemDataParam.FilterType]);
            item.IsThrow = int.Parse(data[(int)UnUsableItemDataParam.IsThrow]);
            item.MoneyValue = int.Parse(data[(int)UnUsableItemDataParam.MoneyValue]);
            item.ItemBound = int.Parse(data[(int)UnUsableItemDataParam.ItemBound]);
            item.EnhanceExp = int.Parse(data[(int)UnUsableItemDataParam.EnhanceExp]);
            Data[item.ID] = item;
            // The item type is recorded next to Data so the ID can be resolved to this table.
            AllItemTypes.Add(item.ID, (int)global::OBDATEC.Protocol.ItemType.UnUsableItem);
        }
    }
}
