/*
 * Parses the scene preload table into one entry per scene ID. Each entry maps a kind name to the
 * set of IDs listed for it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace OBDATEC.Common
{
    /// <summary>
    /// 地圖預載資料: the IDs to preload for a scene, by kind ("Mob", …); the column holds
    /// kind:id,id;kind:id.
    /// </summary>
    public class MapPreloadData : BaseData<int, MapPreloadData>
    {
        public Dictionary<string, HashSet<int>> SceneData { get; private set; }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 2);
        }

        protected void UnitParser(string[] data)
        {
            MapPreloadData newData = new MapPreloadData();
            newData.SceneData = new Dictionary<string, HashSet<int>>();
            // For example, "Mob:1,2,2;Npc:3" gives SceneData["Mob"] = {1, 2} and SceneData["Npc"]
            // = {3}. Empty pieces between separators are dropped.
            foreach (string kind in data[1].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = kind.Split(':');
                HashSet<int> ids = new HashSet<int>();
                foreach (string id in kv[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    ids.Add(int.Parse(id));
                }
                // If a kind appears twice in one cell, the later set replaces the earlier one.
                newData.SceneData[kv[0]] = ids;
            }
            // A repeated scene ID replaces the earlier row.
            Data[int.Parse(data[0])] = newData;
        }
    }
}
