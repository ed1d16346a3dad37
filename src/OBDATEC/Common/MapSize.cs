/*
 * Loads map thumbnail sizes from a text table into Data keyed by the map's string key, reading a
 * width, height and slanted-edge value from each row. FileParser sets a five-column row width, and
 * UnitParser reads the first four columns.
 */
using System;
using System.IO;
using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{   
    /// <summary>
    /// 地圖縮圖尺寸資料
    /// 提供小戰棋格子大小轉換縮圖尺寸
    /// </summary>
    public class MapSize : BaseData<string,MapSize>
    {
        /// <summary>
        /// 地圖Key
        /// </summary>
        public string ID { get; private set; }
        /// <summary>
        /// 地圖寬
        /// </summary>
        public int width{ get; private set; }
        /// <summary>
        /// 地圖高
        /// </summary>
        public int height { get; private set; }
        /// <summary>
        /// 地圖斜邊
        /// </summary>
        public int face { get; private set; }


        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            TxtFileParser.Parse(streamData, 1, UnitParser, 5);
        }

        protected void UnitParser(string[] data)
        {
            MapSize newData = new MapSize();
            newData.ID = data[0];
            // int.Parse throws on a non-numeric size, before the duplicate check is reached.
            newData.width = int.Parse(data[1]);
            newData.height = int.Parse(data[2]);
            newData.face = int.Parse(data[3]);

            // Map keys must be unique. A repeated key is logged and thrown out of UnitParser
            // before anything is added.
            if (Data.ContainsKey(newData.ID) == true)
            {
                string msg = "Repeated ItemID = " + newData.ID;
                CommonLogger.Error(msg);
                throw new Exception(msg);
            }
            else
            {
                Data.Add(newData.ID, newData);
            }
        }
    }
}
