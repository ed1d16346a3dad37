using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 場景順序資料: the level groups of a scene main, keyed by the scene main ID.
    /// </summary>
    public class SceneOrderSet : BaseData<int, SceneOrderSet>
    {
        public List<int> LevelGroups { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 2);
        }

        protected void UnitParser(string[] data)
        {
            SceneOrderSet newData = new SceneOrderSet();
            newData.LevelGroups = TableColumn.ParseIDList(data[1]);
            Data[int.Parse(data[0])] = newData;
        }
    }
}
