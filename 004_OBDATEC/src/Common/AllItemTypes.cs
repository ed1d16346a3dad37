using System.IO;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Every item ID with its item type. Columns: ID, ItemType.
    /// </summary>
    public class AllItemTypes : BaseData<int, AllItemTypes>
    {
        public int ID { get; private set; }
        public int ItemType { get; private set; }

        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[AllItemTypes.FileParser] Stream is Null");
            }

            TxtFileParser.Parse(streamData, 1, UnitParser, 2);
        }

        protected void UnitParser(string[] data)
        {
            AllItemTypes item = new AllItemTypes();
            item.ID = int.Parse(data[0]);
            item.ItemType = int.Parse(data[1]);
            Data[item.ID] = item;
        }
    }
}
