/*
 * Loads store item listings into the static DataDict, a two-level map from store ID to item ID to
 * listing. Each seven-column row gives the item, stack size, currency type, price, a career
 * condition and a level condition. FileParser clears DataDict first. UnitParser checks each item
 * against AllItemTypes.Data, so that table must already be filled or every row logs a warning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common;
using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// 商店指定道具資料檔
    /// 視道具KEY值區分資料
    /// </summary>
    public class StoreData : BaseData<int, StoreData>
    {
        public int ID { get; private set; }
        public int ItemID { get; private set; }
        public int ItemStack { get; private set; }
        public int MoneyType { get; private set; }
        public long MoneyVal { get; private set; }
        public HashSet<PlayerClass> CareerCond { get; private set; }
        public int LVCond { get; private set; }

        /// <summary>
        /// The outer key is the store ID and the inner key the item ID. A store may list many
        /// items, but each item only once.
        /// </summary>
        public static Dictionary<int, Dictionary<int, StoreData>> DataDict = new Dictionary<int, Dictionary<int, StoreData>>();

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[StoreData.FileParser] Stream is Null");
            }

            DataDict.Clear();

            TxtFileParser.Parse(streamData, 1, UnitParser, 7);
        }

        protected void UnitParser(string[] data)
        {
            StoreData newData = new StoreData();
            newData.ID = int.Parse(data[0]);
            newData.ItemID = int.Parse(data[1]);
            newData.ItemStack = int.Parse(data[2]);
            newData.MoneyType = int.Parse(data[3]);
            // The price is parsed as a long, so it may exceed the int range.
            newData.MoneyVal = long.Parse(data[4]);
            newData.CareerCond = new HashSet<PlayerClass>();

            // Career code 1 allows only Warrior and 2 only Mage; any other number, including 0,
            // allows both.
            switch (int.Parse(data[5]))
            {
                case 1:
                    newData.CareerCond.Add(PlayerClass.Warrior);
                    break;

                case 2:
                    newData.CareerCond.Add(PlayerClass.Mage);
                    break;

                default:
                    newData.CareerCond.Add(PlayerClass.Warrior);
                    newData.CareerCond.Add(PlayerClass.Mage);
                    break;
            }
            
            newData.LVCond = int.Parse(data[6]);

            if (!DataDict.ContainsKey(newData.ID))
                DataDict[newData.ID] = new Dictionary<int, StoreData>();

            // An unknown item only logs a warning, and the row is still stored.
            if (!AllItemTypes.Data.ContainsKey(newData.ItemID))
            {
                CommonLogger.Warn("[StoreData.UnitParser] invalid item id = " + newData.ItemID);
            }

            // A repeated (store ID, item ID) pair is logged and thrown. The same item in different
            // stores is allowed.
            if (DataDict[newData.ID].ContainsKey(newData.ItemID) == true)
            {
                string msg = "Repeated ItemID = " + newData.ID;
                CommonLogger.Error(msg);
                throw new Exception(msg);
            }
            else
            {
                DataDict[newData.ID].Add(newData.ItemID, newData);
            }
        }
    }
}
