using System.IO;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Scene (mission) table. Columns: ID, RankType, RankS, RankA, RankB.
    /// </summary>
    public class SceneMain : BaseData<int, SceneMain>
    {
        public int ID { get; private set; }
        public int RankType { get; private set; }
        public int RankS { get; private set; }
        public int RankA { get; private set; }
        public int RankB { get; private set; }

        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[SceneMain.FileParser] Stream is Null");
            }

            TxtFileParser.Parse(streamData, 1, UnitParser, 5);
        }

        protected void UnitParser(string[] data)
        {
            SceneMain scene = new SceneMain();
            scene.ID = int.Parse(data[0]);
            scene.RankType = int.Parse(data[1]);
            scene.RankS = int.Parse(data[2]);
            scene.RankA = int.Parse(data[3]);
            scene.RankB = int.Parse(data[4]);
            Data[scene.ID] = scene;
        }
    }
}
