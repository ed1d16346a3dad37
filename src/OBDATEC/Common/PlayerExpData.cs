using System.Collections.Generic;
using System.IO;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Experience table keyed by level (column 0). Level is the column PlayerExpDataIndex.Level,
    /// the experience a player needs to reach that level.
    /// </summary>
    public class PlayerExpData : BaseData<int, PlayerExpData>
    {
        public static Dictionary<int, PlayerExpData> DataDict { get { return Data; } }

        public int ID { get; private set; }
        public long Level { get; private set; }

        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[PlayerExpData.FileParser] Stream is Null");
            }

            TxtFileParser.Parse(streamData, 1, UnitParser, (int)PlayerExpDataIndex.Level + 1, false);
        }

        protected void UnitParser(string[] data)
        {
            PlayerExpData exp = new PlayerExpData();
            exp.ID = int.Parse(data[0]);
            exp.Level = long.Parse(data[(int)PlayerExpDataIndex.Level]);
            Data[exp.ID] = exp;
        }
    }
}
