using System.IO;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Equipment table; columns as EquipDataParam.
    /// </summary>
    public class EquipData : BaseData<int, EquipData>
    {
        public int ID { get; private set; }
        public int CareerLimit { get; private set; }

        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[EquipData.FileParser] Stream is Null");
            }

            TxtFileParser.Parse(streamData, 1, UnitParser, (int)EquipDataParam.CareerLimit + 1, false);
        }

        protected void UnitParser(string[] data)
        {
            EquipData equip = new EquipData();
            equip.ID = int.Parse(data[(int)EquipDataParam.ID]);
            equip.CareerLimit = int.Parse(data[(int)EquipDataParam.CareerLimit]);
            Data[equip.ID] = equip;
        }
    }
}
