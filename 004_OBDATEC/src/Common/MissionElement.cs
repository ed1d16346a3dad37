using System.IO;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Mission element table. Columns: ID.
    /// </summary>
    public class MissionElement : BaseData<int, MissionElement>
    {
        /// <summary>
        /// One execute condition of a mission element.
        /// </summary>
        public class ExcuteCondition
        {
        }

        public int ID { get; private set; }

        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[MissionElement.FileParser] Stream is Null");
            }

            TxtFileParser.Parse(streamData, 1, UnitParser, 1, false);
        }

        protected void UnitParser(string[] data)
        {
            MissionElement element = new MissionElement();
            element.ID = int.Parse(data[0]);
            Data[element.ID] = element;
        }
    }
}
