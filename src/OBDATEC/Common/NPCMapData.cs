/*
 * Loads the table of which map each NPC is in, keyed by NPC ID, with column positions taken from
 * NPCMapDataIndex.
 */
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// NPC所在地圖資料; columns follow NPCMapDataIndex.
    /// </summary>
    public class NPCMapData : BaseData<int, NPCMapData>
    {
        public int NPCID { get; private set; }
        public int MapID { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, (int)NPCMapDataIndex.Count);
        }

        protected void UnitParser(string[] data)
        {
            NPCMapData newData = new NPCMapData();
            newData.NPCID = int.Parse(data[(int)NPCMapDataIndex.NPCID]);
            newData.MapID = int.Parse(data[(int)NPCMapDataIndex.MapID]);
            // Keying by NPC ID keeps one map per NPC, and a later row for the same NPC replaces
            // the earlier one.
            Data[newData.NPCID] = newData;
        }
    }
}
