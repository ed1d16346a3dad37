/*
 * Builds a list of RandomDataSample entries for each group ID in column 0. Every row appends one
 * entry pairing the scene element ID in column 1 with the mission element ID in column 2, in file
 * order, and repeats are kept.
 */
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 場景群組資料: the scene elements (with their mission elements) a level group picks from; one row a
    /// sample.
    /// </summary>
    public class SceneGroup : BaseData<int, SceneGroup>
    {
        public class RandomDataSample
        {
            public int SceneElementID;
            public int MissionElementID;
        }

        public List<RandomDataSample> RandomDataSamples { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 4);
        }

        protected void UnitParser(string[] data)
        {
            SceneGroup newData = new SceneGroup();
            int id = int.Parse(data[0]);
            RandomDataSample sample = new RandomDataSample();
            sample.SceneElementID = int.Parse(data[1]);
            sample.MissionElementID = int.Parse(data[2]);
            // Only a group's first row stores newData and creates the list. Later rows reuse the
            // stored instance through the dictionary lookup, so rows with the same ID need not be
            // adjacent.
            if (!Data.ContainsKey(id))
            {
                newData.RandomDataSamples = new List<RandomDataSample>();
                Data[id] = newData;
            }
            Data[id].RandomDataSamples.Add(sample);
        }
    }
}
