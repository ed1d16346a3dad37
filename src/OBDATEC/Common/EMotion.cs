/*
 * Parses the emotion table into EMotion entries keyed by their column-0 ID. Each entry keeps its
 * type, button text key, target chat text key and voice type.
 */
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 表情動作資料: chat emotions with their text keys and voice.
    /// </summary>
    public class EMotion : BaseData<int, EMotion>
    {
        /// <summary>
        /// Only Emotion (1) is named here. The type property keeps the raw column-1 number, so
        /// other values still load.
        /// </summary>
        public enum EMotionType
        {
            Emotion = 1,
        }

        public int ID { get; private set; }
        /// <summary>
        /// 表情類型 (EMotionType)
        /// </summary>
        public int type { get; private set; }
        /// <summary>
        /// 按鈕文字Key
        /// </summary>
        public string IconID { get; private set; }
        /// <summary>
        /// 對目標時的聊天文字Key
        /// </summary>
        public string NTarID { get; private set; }
        public int VoiceType { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            // Fields are read from columns 0 to 4.
            TxtFileParser.Parse(streamData, 1, UnitParser, 6);
        }

        protected void UnitParser(string[] data)
        {
            EMotion newData = new EMotion();
            newData.ID = int.Parse(data[0]);
            newData.type = int.Parse(data[1]);
            newData.IconID = data[2];
            newData.NTarID = data[3];
            newData.VoiceType = int.Parse(data[4]);
            // Entries are keyed by ID, so a duplicate ID replaces the earlier row.
            Data[newData.ID] = newData;
        }
    }
}
