using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 任務導航資料: the NPC a mission group leads to, keyed by mission group.
    /// </summary>
    public class NavigationMap : BaseData<int, NavigationMap>
    {
        public int NpcID { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 2);
        }

        protected void UnitParser(string[] data)
        {
            NavigationMap newData = new NavigationMap();
            newData.NpcID = int.Parse(data[1]);
            Data[int.Parse(data[0])] = newData;
        }
    }
}
