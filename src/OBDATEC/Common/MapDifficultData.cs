/*
 * Loads map difficulty rows from a text table into a static dictionary keyed by map group, where
 * each group can hold several rows.
 */
using Zenlebex.Framework.Logging;
using Zenlebex.Framework.Util;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace OBDATEC.Common
{
    public class MapDifficultData : BaseData<int, MapDifficultData>
    {
        /// <summary>
        /// 地圖群組Id used to find difficult Dictionary
        /// </summary>
        public int MapGroupId { get; private set; }

        /// <summary>
        /// MapRandomFunction Setting Id to used in Zone Region
        /// </summary>
        public int MapRandomSetID { get; private set; }

        /// <param name="streamData"></param>
        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[MapDifficultData.FileParser] Stream is Null");
            }

            // Clearing first makes each parse replace the previous load. A null stream is logged
            // but still handed to the parser.
            DataDict.Clear();
            TxtFileParser.Parse(streamData, 1, UnitParser, 8, false);
        }

        protected void UnitParser(string[] data)
        {
            // Rows sharing a first-column key are appended to the same list in file order, and the
            // third column becomes MapRandomSetID.
            var key = int.Parse(data[0]);
            if (!DataDict.ContainsKey(key))
                DataDict[key] = new List<MapDifficultData>();
            
            var newData = new MapDifficultData {
                MapGroupId = key,
                MapRandomSetID = int.Parse(data[2]),
            };
            DataDict[key].Add(newData);
        }

        //各地圖Id,該地圖MapDifficultData
        public static Dictionary<int, List<MapDifficultData>> DataDict = new Dictionary<int, List<MapDifficultData>>();
    }
}
