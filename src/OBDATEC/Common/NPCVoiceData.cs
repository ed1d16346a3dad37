using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// NPC語音資料: the voice of an NPC model, keyed by model ID.
    /// </summary>
    public class NPCVoiceData : BaseData<int, NPCVoiceData>
    {
        public int VoiceID { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 2);
        }

        protected void UnitParser(string[] data)
        {
            NPCVoiceData newData = new NPCVoiceData();
            newData.VoiceID = int.Parse(data[1]);
            Data[int.Parse(data[0])] = newData;
        }
    }
}
