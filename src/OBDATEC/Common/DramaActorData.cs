/*
 * Builds one DramaActorData per row, keyed by the integer in column 0, holding the NPC ID, prefab
 * name and texture name from columns 1 to 3.
 */
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 劇情演員資料: the prefab and texture a drama speaker shows, keyed by speaker ID.
    /// </summary>
    public class DramaActorData : BaseData<int, DramaActorData>
    {
        public int NPCID { get; private set; }
        public string PrefabName { get; private set; }
        public string TextureName { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 4);
        }

        protected void UnitParser(string[] data)
        {
            DramaActorData newData = new DramaActorData();
            // int.Parse throws on a non-integer cell.
            newData.NPCID = int.Parse(data[1]);
            newData.PrefabName = data[2];
            newData.TextureName = data[3];
            // A repeated speaker ID keeps the last row.
            Data[int.Parse(data[0])] = newData;
        }
    }
}
