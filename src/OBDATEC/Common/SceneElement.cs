using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 場景元素資料: one map of a scene with its music and loading tips. SceneMainID is set after loading
    /// by DataUtility.SetSceneMainIDInSceneElement.
    /// </summary>
    public class SceneElement : BaseData<int, SceneElement>
    {
        public string BGM { get; private set; }
        public int TipGroup { get; private set; }
        /// <summary>
        /// The scene main this element belongs to; 0 until the scene tables are linked.
        /// </summary>
        public int SceneMainID { get; set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 3);
        }

        protected void UnitParser(string[] data)
        {
            SceneElement newData = new SceneElement();
            newData.BGM = data[1];
            newData.TipGroup = int.Parse(data[2]);
            Data[int.Parse(data[0])] = newData;
        }
    }
}
