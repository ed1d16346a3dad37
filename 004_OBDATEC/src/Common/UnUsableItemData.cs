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

        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[UnUsableItemData.FileParser] Stream is Null");
            }

            TxtFileParser.Parse(streamData, 1, UnitParser, (int)UnUsableItemDataParam.TimeItemParams + 1, false);
        }

        protected void UnitParser(string[] data)
        {
            UnUsableItemData item = new UnUsableItemData();
            item.ID = int.Parse(data[(int)UnUsableItemDataParam.ID]);
            Data[item.ID] = item;
        }
    }
}
