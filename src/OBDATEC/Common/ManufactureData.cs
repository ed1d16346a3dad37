/*
 * Loads manufacture recipes from a 37-column table into Data keyed by EventID. Each row also goes
 * into one of two static group tables chosen by its manufacture type: 0 selects the manufacture
 * table and any other value the evolution table. Each row yields up to five material pairs and up
 * to five product triples, and reading of each stops at the first zero item ID. GetGroupInstance
 * looks groups up by type and group ID joined as text. GetCreateGroupList filters the manufacture
 * table by career. FileParser clears both tables before parsing.
 */
using System.Collections.Generic;
using System.IO;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// * 製造配方資料
    /// </summary>
    public class ManufactureData : BaseData<int, ManufactureData>
    {
        // * enumeration---------------------------------------------------------
        public enum ColumnIndex
        {
            EventID = 0,
            ManufactureType,   
            ManufactureGroup,
            Name,
            Desc,
            LimitType,
            LimitValue,
            LearnLimit,
            NecessaryAccessory,
            AccessoryLevel,     

            MaterialStart,
            MaterialEnd = MaterialStart + 9,
            ProductStart,
            ProductEnd = ProductStart + 14,

            Expense,		  
            FilterValue,		
            Count,
        }

        /// <summary>
        /// Both tables map a "type+groupId" text key to a group. They are static, so all instances
        /// share them, and each FileParser call empties them.
        /// </summary>
        private static Dictionary<string, ManafacutreGroup> _manufactureTable = new Dictionary<string, ManafacutreGroup>();
        private static Dictionary<string, ManafacutreGroup> _evolutionTable = new Dictionary<string, ManafacutreGroup>();
        
        public int EventID { get; private set; }
        /// <summary>
        /// 製造配方名稱
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// 製造配方描述
        /// </summary>
        public string Desc { get; private set; }
        /// <summary>
        /// 開啟類型
        /// 條件類型:1=玩家  2=兵
        /// </summary>
        public int LimitType { get; private set; }
        /// <summary>
        /// 開啟數值
        /// 當條件類型為玩家的時候，需要玩家該職業等級達到此等級，才可被玩家使用
        /// 當條件類型為兵的時候，需要兵該種族的人口達此數量，才可被玩家使用
        /// </summary>
        public int LimitValue { get; private set; }
        /// <summary>
        /// 學習等級需求
        /// 玩家需要該等級，才能學習此項技能
        /// </summary>
        public int LearnLimit { get; private set; }
        /// <summary>
        /// 是否需要附屬工坊
        /// </summary>
        public int NecessaryAccessory { get; private set; }
        /// <summary>
        /// 附屬工坊等級
        /// </summary>
        public int AccessoryLevel { get; private set; }
        /// <summary>
        /// 素材配方編號(ItemID, CostNum)
        /// </summary>
        public List<BaseItem> MaterialList { get; private set; }
        /// <summary>
        /// 成品配方編號(ItemID, ItemNum)
        /// </summary>
        public List<ProductItem> ProductList { get; private set; }
        /// <summary>
        /// 花費
        /// </summary>
        public int Expense { get; private set; }
        /// <summary>
        /// 配方過濾類型
        /// </summary>
        public int FilterValue { get; private set; }

        public static ManafacutreGroup GetGroupInstance(int type, int itemID)
        {
            // Adding an int to a string concatenates text, so type 0 and item 42 give "042". The
            // key must be built exactly as in UnitParser.
            var groupKey = type + itemID.ToString();
            // Any non-zero type reads the evolution table. A missing key returns null rather than
            // throwing.
            if (type == 0)
            {
                return _manufactureTable.ContainsKey(groupKey) ? _manufactureTable[groupKey] : null;
            }
            else
            {
                return _evolutionTable.ContainsKey(groupKey) ? _evolutionTable[groupKey] : null;
            }
        }

        /// <summary>
        /// Only the manufacture table (type 0) is searched. Groups whose Career equals the argument
        /// are returned in the table's enumeration order, and an empty list is returned when none
        /// match.
        /// </summary>
        public static List<ManafacutreGroup> GetCreateGroupList(int carrer)
        {
            var newList = new List<ManafacutreGroup>();
            var e = _manufactureTable.GetEnumerator();
            while (e.MoveNext())
            {
                if (e.Current.Value.Career != carrer)
                {
                    continue;
                }

                newList.Add(e.Current.Value);
            }

            return newList;
        }

        // * functions----------------------------------------------------------
        protected override void FileParser(Stream streamData)
        {
            if (streamData == null)
            {
                CommonLogger.Error("[ManufactureData.FileParser] Stream is Null");
            }

            _manufactureTable.Clear();
            _evolutionTable.Clear();

            TxtFileParser.Parse(streamData, 1, UnitParser, (int)ColumnIndex.Count);
        }

        protected void UnitParser(string[] data)
        {
            var newData = new ManufactureData();
            newData.EventID = int.Parse(data[(int)ColumnIndex.EventID]);
            newData.Name = data[(int)ColumnIndex.Name];
            newData.Desc = data[(int)ColumnIndex.Desc];
            newData.LimitType = int.Parse(data[(int)ColumnIndex.LimitType]);
            newData.LimitValue = int.Parse(data[(int)ColumnIndex.LimitValue]);
            newData.LearnLimit = int.Parse(data[(int)ColumnIndex.LearnLimit]);
            newData.NecessaryAccessory = int.Parse(data[(int)ColumnIndex.NecessaryAccessory]);
            newData.AccessoryLevel = int.Parse(data[(int)ColumnIndex.AccessoryLevel]);
            newData.FilterValue = int.Parse(data[(int)ColumnIndex.FilterValue]);
            newData.Expense = int.Parse(data[(int)ColumnIndex.Expense]);
            newData.MaterialList = new List<BaseItem>();
            // The exclusive bound makes i run 10, 12, 14, 16, 18, so the last pair reads columns
            // 18 and 19.
            int maxMaterialLength = (int)ColumnIndex.MaterialEnd;
            for (int i = (int)ColumnIndex.MaterialStart; i < maxMaterialLength; i += 2)
            {
                // A zero item ID ends the material list, and later pairs are not read even if they
                // are non-zero.
                if (int.Parse(data[i]) != 0)
                {
                    newData.MaterialList.Add(new BaseItem(int.Parse(data[i]), int.Parse(data[i + 1])));
                }
                else
                {
                    break;
                }
            }
            newData.ProductList = new List<ProductItem>();
            int maxProductLangth = (int)ColumnIndex.ProductEnd;
            // The inclusive bound with step 3 makes i run 20, 23, 26, 29, 32. The last triple
            // reads columns 32–34, and i = 35 ends the loop.
            for (int i = (int)ColumnIndex.ProductStart; i <= maxProductLangth; i += 3)
            {                
                if (int.Parse(data[i]) != 0)
                {
                    newData.ProductList.Add(new ProductItem(int.Parse(data[i]), int.Parse(data[i + 1]), int.Parse(data[i + 2])));
                }
                else
                {
                    break;
                }
            }

            var type = int.Parse(data[(int)ColumnIndex.ManufactureType]);
            var groupId = int.Parse(data[(int)ColumnIndex.ManufactureGroup]);
            // This builds the same text key as GetGroupInstance; for example, type 1 and group 7
            // give "17".
            var groupKey = type + groupId.ToString();
            var dataTable = (type == 0) ? _manufactureTable : _evolutionTable;
            if (!dataTable.ContainsKey(groupKey))
            {
                // A group's Career is set from the LearnLimit of the first row added to that
                // group. Later rows in the group do not change it, and GetCreateGroupList filters
                // on this value.
                dataTable.Add(groupKey, new ManafacutreGroup(groupId, newData.LearnLimit, new List<ManufactureData>()));
            }                
            // Rows join the group's list in file order.
            dataTable[groupKey].DataList.Add(newData);
            // The Data entry keyed by EventID is added only after the row has been placed in its
            // group table.
            Data.Add(newData.EventID, newData);            
        }

        /// <summary>
        /// 製造配方組群列表
        /// </summary>
        public class ManafacutreGroup
        {
            /// <summary>
            /// ItemID holds the row's group ID. DataList is the list that UnitParser appends to for
            /// this group.
            /// </summary>
            public int ItemID;
            public int Career;
            public List<ManufactureData> DataList;

            public ManafacutreGroup(int itemID, int career, List<ManufactureData> list)
            {
                ItemID = itemID;
                Career = career;
                DataList = list;
            }
        }

        /// <summary>
        /// 基本製成物件資訊結構
        /// </summary>
        public class BaseItem
        {
            /// <summary>
            /// 道具編號
            /// </summary>
            public int ItemID;
            /// <summary>
            /// 道具需求數量
            /// </summary>
            public int ItemNum;

            public BaseItem(int itemID, int itemNum)
            {
                ItemID = itemID;
                ItemNum = itemNum;
            }
        }

        /// <summary>
        /// 延伸用製品資訊結構
        /// 用於製品,提供附加概率欄位
        /// </summary>
        public class ProductItem : BaseItem
        {
            /// <summary>
            /// 製成獲取此物品的概率
            /// </summary>
            public int ProductProbability;
            public ProductItem(int itemID, int itemNum, int probability):base(itemID,itemNum)
            {
                ProductProbability = probability;
            }
        }
    }
}
