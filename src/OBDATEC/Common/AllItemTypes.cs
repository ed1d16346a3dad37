using System.IO;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Every item ID with its item type (OBDATEC.Protocol.ItemType). The item tables add their rows
    /// as they load; a file of its own (columns: ID, ItemType) may add more.
    /// </summary>
    public class AllItemTypes : BaseData<int, AllItemTypes>
    {
        public int ID { get; private set; }
        public int ItemType { get; private set; }

        public static void Add(int id, int itemType)
        {
            AllItemTypes item = new AllItemTypes();
            item.ID = id;
            item.ItemType = itemType;
            Data[id] = item;
        }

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
            Add(int.Parse(data[0]), int.Parse(data[1]));
        }
    }
}
