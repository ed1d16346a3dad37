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

        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[UsableItemData.FileParser] Stream is Null");
            }

            TxtFileParser.Parse(streamData, 1, UnitParser, (int)UsableItemDataParam.Count, false);
        }

        protected void UnitParser(string[] data)
        {
            UsableItemData item = new UsableItemData();
            item.ID = int.Parse(data[(int)UsableItemDataParam.ID]);
            Data[item.ID] = item;
        }
    }
}
