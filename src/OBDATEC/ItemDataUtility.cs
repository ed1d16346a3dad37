/*
 * Static helpers that turn item IDs into display data for the item UI and write it into labels,
 * sprites and atlases. An ID is classified by probing the loaded data tables (AvatarGroupData,
 * EquipData, UnUsableItemData, UsableItemData), and per-type work such as quality or filter
 * lookups is dispatched through delegate dictionaries keyed by ItemType. Attribute labels are
 * filled from EquipData and adjusted by CountValue's reforge and enhance formula, which the detail
 * panels and the diff panels both use. Item-info pages are instantiated on demand, cached in the
 * static _itemInfo array indexed by InfoUIType, and freed by ReleaseAllItemInfo. Many methods
 * index the tables directly, so the tables must be loaded and the ID present before calling them.
 */
using Common;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace OBDATEC
{
    public class ItemDataUtility
    {
        #region 物品變數
        /// <summary>
        /// GetPotionType compares against the upper limits with "&lt;", so the HP range accepted is
        /// 20000000 through 20000098 and the ST range is 20000100 through 20000198.
        /// </summary>
        const int _hplowerLimit = 20000000;     //藥水ID下限
        const int _hpupperLimit = 20000099;     //藥水ID上限
        const int _stlowerLimit = 20000100;
        const int _stupperLimit = 20000199;
        #endregion 物品變數

        #region Table
        /// <summary>
        /// Public map from each filter tab to a fixed string key. Only these seven filter types
        /// have an entry, so indexing with any other value throws.
        /// </summary>
        public static Dictionary<ItemFilterType, string> ItemFilterKey = new Dictionary<ItemFilterType, string>()
        {
            { ItemFilterType.All, "129" },
            { ItemFilterType.Portion, "130" },
            { ItemFilterType.Item, "131" },
            { ItemFilterType.Material, "132" },
            { ItemFilterType.Decoration, "133" },
            { ItemFilterType.Avatar, "134" },
            { ItemFilterType.Furniture, "135" }
        };
        /// <summary>
        /// Nested map of sub-avatar slots, assigned from outside this class. IsSubEquipping scans
        /// every inner value for a matching container position and treats null as "nothing
        /// equipped".
        /// </summary>
        public static Dictionary<string, Dictionary<string, Common.SubAvatarUtility.SubAvatarData>> CurrentSubAvatarData = null;
        /// <summary>
        /// Public map keyed by an int position to its order and quantity pair. Nothing in this
        /// class reads or writes it.
        /// </summary>
        public static Dictionary<int, OrderAndQuantityData> ItemPosToOrderAndQuantityData = new Dictionary<int, OrderAndQuantityData>();
        #endregion Table

        #region dictionary
        /// <summary>
        /// Keys 1 and 0 are the only genders SetGenderInfo can look up for a single-gender avatar.
        /// Any other value reaching that lookup throws KeyNotFoundException.
        /// </summary>
        static Dictionary<int, string> _avatarGenderSpriteGetter = new Dictionary<int, string>()
        {
            { 1,"60670083" },   //女
            { 0,"60670084" }    //男
        };

        //職業與職業圖示名稱對應表
        static Dictionary<int, string> _careerTypeToCareerIconNameDict = new Dictionary<int, string>()
        {
            { 1, "60670000_32" },   //戰士
            { 2, "60670001_32" }    //牧師
        };

        //能力類型到顯示名稱
        static Dictionary<string, string> _attributeNameGetter = new Dictionary<string, string>() {
            { "HP_MAX","HP："},
            { "SP_MAX","MP："},
            { "ATK_LIGHT","LATK："},
            { "ATK_DARK","DATK："},
            { "DEF_LIGHT","LDEF："},
            { "DEF_DARK","DDEF："},
            {"CRITICAL","outputUI_CRIT_bk01"},
        };

        //控制滯留賣場按鈕類型到圖片key
        static Dictionary<int, string> _filterButtonSpriteGetter = new Dictionary<int, string>()
        {
            { 1,"838" },        //道具類型-藥水
            { 2,"839" },        //道具類型-道具
            { 3,"840" },        //道具類型-材料
            { 4,"841" },        //道具類型-裝飾
            { 5,"842" },        //道具類型-換裝
            { 6,"843" },        //道具類型-家具
            { 7, "911" },       //道具類型-素材
            { 8, "912" },       //道具類型-戰利品
        };

        //換裝位置到位置名稱key
        static Dictionary<int, string> _avatarPosLocalizeIDGetter = new Dictionary<int, string>() 
        { 
            {0,"616"},      //武器：異常-
            {1,"616"},      //武器
            {2,"617"},      //飾品
            {3,"618"},      //頭飾
            {4,"619"},      //上半身
            {5,"620"},      //下半身
            {6,"620"}       //下半身
        };

        //取得「item」品質
        private static Dictionary<ItemType, Func<int, int>> _qualityGetter = new Dictionary<ItemType, Func<int, int>>()
        {
            {ItemType.Equip, GetEquipQuality},
            {ItemType.UsableItem, GetUsableQuality},
            {ItemType.UnUsableItem, GetUnUsableQuality},
            {ItemType.Avatar, GetAvatarQuality},
        };

        //取得「item」大類型
        private static Dictionary<ItemType, Func<int, int>> _filterGetter = new Dictionary<ItemType, Func<int, int>>()
        {
            {ItemType.Equip,GetEquipFilterType},
            {ItemType.UsableItem, GetUsableFilterType},
            {ItemType.UnUsableItem,GetUnUsableFilterType},
            {ItemType.Avatar,GetAvatarFilterType},
        };

        /// <summary>
        /// There is no entry for position 1, so HasAvatarAtlas returns false for it, GetAtlasName
        /// throws on it, and SetItemIconAtlas logs and skips it.
        /// </summary>
        private static Dictionary<int, string> _avatarPosToAtlasNameDict = new Dictionary<int, string>()
        {
            {0,"UItexture_Avatar_0"}, //徽章
            {2,"UItexture_Avatar_2"}, //手
            {3,"UItexture_Avatar_3"}, //頭
            {4,"UItexture_Avatar_4"}, //上半身
            {5,"UItexture_Avatar_5"}, //下半身
            {6,"UItexture_Avatar_6"}  //腳
        };

        /// <summary>
        /// Lazily filled cache of item-info pages, one slot per InfoUIType value. The integer value
        /// of InfoUIType indexes both this array and _itemInfoPrefabNames, so those values must
        /// stay within 0..2 and in the same order as the prefab names.
        /// </summary>
        private static BaseItemInfoNew[] _itemInfo = null;                      //道具資訊頁面
        private static string[] _itemInfoPrefabNames = new string[]
        {
            "ItemInfo",
            "ItemInfo_accessory",
            "ItemInfo_avatar",
        };

        /// <summary>
        /// Atlas cache keyed by name. No method in this class reads or fills it.
        /// </summary>
        private static Dictionary<string, UIAtlas> _atlasNameToInstanceDict = new Dictionary<string, UIAtlas>();
        
        #region 藥水(總/藥水、道具)分類
        //浮動mark選單、背包賣場分類的「圖片」名稱
        static Dictionary<int, Dictionary<int, string>> _filterUITypeToFilterTypeToSpriteNameDict = new Dictionary<int, Dictionary<int, string>>();
        static Dictionary<int, string> _filterTypeToAllItemSpriteNameDict       //總分類
            = new Dictionary<int, string>();
        static Dictionary<int, string> _filterTypeToAccessoryItemSpriteNameDict //裝飾分類
            = new Dictionary<int, string>();
        static Dictionary<int, string> _filterTypeToAvatarItemSpriteNameDict    //穿戴分類
            = new Dictionary<int, string>();
        static Dictionary<int, string> _filterTypeToEnhanceListSpriteNameDict   //強化選單
            = new Dictionary<int, string>();
        static Dictionary<int, string> _filterTypeToMaxUpSpriteNameDict         //裝備升級安定度計算選單
            = new Dictionary<int, string>();
        static Dictionary<int, string> _filterTypeToSellListSpriteNameDict      //販賣物品選單
            = new Dictionary<int, string>();

        /// <summary>
        /// The static constructor runs after the field initializers, so the dictionaries created
        /// there are replaced here before any other member can run. Dictionaries not rebuilt here
        /// keep their initializer instances.
        /// </summary>
        static ItemDataUtility()
        {
            _filterTypeToAllItemSpriteNameDict = new Dictionary<int, string>();
            _filterTypeToAllItemSpriteNameDict.Add((int)EquipmentKind.WEAPON, "60670076");
            _filterTypeToAllItemSpriteNameDict.Add((int)EquipmentKind.UPPERBODY, "60670077");
            _filterTypeToAllItemSpriteNameDict.Add((int)EquipmentKind.UNDERBODY, "60670078");
            _filterTypeToAllItemSpriteNameDict.Add((int)EquipmentKind.FOOT, "60670079");
            _filterTypeToAllItemSpriteNameDict.Add((int)EquipmentKind.ACCESSORY, "60670080");

            _filterTypeToAccessoryItemSpriteNameDict = new Dictionary<int, string>();
            _filterTypeToAccessoryItemSpriteNameDict.Add((int)EquipmentKind.WEAPON, "60670060");
            _filterTypeToAccessoryItemSpriteNameDict.Add((int)EquipmentKind.UPPERBODY, "60670061");
            _filterTypeToAccessoryItemSpriteNameDict.Add((int)EquipmentKind.UNDERBODY, "60670062");
            _filterTypeToAccessoryItemSpriteNameDict.Add((int)EquipmentKind.FOOT, "60670063");
            _filterTypeToAccessoryItemSpriteNameDict.Add((int)EquipmentKind.ACCESSORY, "60670064");

            // The avatar filter keys are powers of two (1, 2, 4, …, 32) and are looked up by exact
            // value. A value combining two of them finds no sprite.
            _filterTypeToAvatarItemSpriteNameDict = new Dictionary<int, string>();
            _filterTypeToAvatarItemSpriteNameDict.Add(1, "60670070");
            _filterTypeToAvatarItemSpriteNameDict.Add(2, "60670065");
            _filterTypeToAvatarItemSpriteNameDict.Add(4, "60670066");
            _filterTypeToAvatarItemSpriteNameDict.Add(8, "60670067");
            _filterTypeToAvatarItemSpriteNameDict.Add(16, "60670068");
            _filterTypeToAvatarItemSpriteNameDict.Add(32, "60670069");
            
            _filterTypeToEnhanceListSpriteNameDict = new Dictionary<int, string>();
            _filterTypeToEnhanceListSpriteNameDict.Add((int)EquipmentKind.UNDERBODY, "60670078");
            _filterTypeToEnhanceListSpriteNameDict.Add((int)EquipmentKind.FOOT, "60670079");
            
            // UI types 0, 1, 2, 3, 5 and 6 are registered and 4 is not, so GetTypeIconSpriteName
            // logs a warning and returns empty for UI type 4.
            _filterUITypeToFilterTypeToSpriteNameDict = new Dictionary<int, Dictionary<int, string>>();
            _filterUITypeToFilterTypeToSpriteNameDict.Add(0, _filterTypeToAllItemSpriteNameDict);
            _filterUITypeToFilterTypeToSpriteNameDict.Add(1, _filterTypeToAvatarItemSpriteNameDict);
            _filterUITypeToFilterTypeToSpriteNameDict.Add(2, _filterTypeToAccessoryItemSpriteNameDict);
            _filterUITypeToFilterTypeToSpriteNameDict.Add(3, _filterTypeToEnhanceListSpriteNameDict);
            _filterUITypeToFilterTypeToSpriteNameDict.Add(5, _filterTypeToMaxUpSpriteNameDict);
            _filterUITypeToFilterTypeToSpriteNameDict.Add(6, _filterTypeToSellListSpriteNameDict);
        }
        #endregion 總/藥水、道具分類
        #endregion

        /// <summary>
        /// Mutable pair of an order and a quantity, stored in ItemPosToOrderAndQuantityData.
        /// </summary>
        public class OrderAndQuantityData
        {
            public int Order;
            public int Quantity;

            public OrderAndQuantityData(int order, int quantity)
            {
                Order = order;
                Quantity = quantity;
            }
        }

        #region 物品類
        /// <summary>
        /// Dispatches to the per-type quality delegate. The caller must supply the ItemType; for an
        /// unknown ID, GetItemType's answer is UsableItem, which then yields quality 1.
        /// </summary>
        public static int GetItemQuality(ItemType itemType, int itemId)
        {
            return _qualityGetter[itemType](itemId);
        }

        /// <summary>
        /// 取得道具篩選類型
        /// </summary>
        /// <param name="itemType">道具類型</param>
        /// <param name="itemID">道具ID</param>
        /// <param name="curType">總、飾品、換裝道具</param>
        /// <returns></returns>
        public static int GetItemFilterType(ItemType itemType, int itemID, ItemFilterType curType)
        {
            // Only All, Decoration and Avatar are handled. Portion, Item, Material and Furniture
            // fall to default and return -1 after logging. Decoration reads EquipData.FilterValue
            // and Avatar reads AvatarGroupData.FilterValue, while All uses the per-type SelectType
            // or FilterType.
            switch (curType)
            {
                case ItemFilterType.All:
                    return _filterGetter[itemType](itemID);

                case ItemFilterType.Decoration:
                    return GetAccessoryFilterValue(itemID);

                case ItemFilterType.Avatar:
                    return GetAvatarEquipFilterValue(itemID);

                default:
                    CommonLogger.Error("[ItemDataUtility.GetItemFilterType] Invalid Type [" + curType.ToString() + "]");
                    return -1;
            }
        }

        public static int GetItemSellSinglePrice(int itemID)
        {
            // An ID found in no table is classed UsableItem, so the direct UsableItemData indexer
            // below requires the ID to exist in some table. Avatars are priced by CurrencyValue
            // instead of MoneyValue.
            ItemType type = GetItemType(itemID);
            switch (type)
            {
                case ItemType.Equip:
                    return EquipData.Data[itemID].MoneyValue;

                case ItemType.UsableItem:
                    return UsableItemData.Data[itemID].MoneyValue;

                case ItemType.UnUsableItem:
                    return UnUsableItemData.Data[itemID].MoneyValue;

                case ItemType.Avatar:
                    return AvatarGroupData.Data[itemID].CurrencyValue;
            }
            return -1;
        }

        /// <summary>
        /// 取得目前物品名稱
        /// </summary>
        public static string GetItemName(int itemID)
        {
            // Names and descriptions come from localization keys built by prefixing the ID: item
            // 123 reads "N123" for its name and "C123" for its description.
            return Localization.Get("N" + itemID); ;
        }

        /// <summary>
        /// 取得目前物品描述
        /// </summary>
        public static string GetItemDescription(int itemID)
        {
            return Localization.Get("C" + itemID);
        }

        /// <summary>
        /// 取得目前換裝物件附屬屬性
        /// </summary>
        public static string GetSubAvatarDescription(int itemID, string splitChar = ", ")
        {
            // The female variant is tried first and the male variant only if no female one exists,
            // so an avatar with both reports the female variant's enchant.
            AvatarData avatarData = AvatarGroupData.GetAvatarDataByGender(itemID, (int)Gender.FEMALE);
            if (avatarData == null)
            {
                avatarData = AvatarGroupData.GetAvatarDataByGender(itemID, (int)Gender.MALE);
            }

            if (avatarData == null)
            {
                CommonLogger.Debug("[ItemDataUtility.GetSubAvatarDescription] invalid Item");
                return string.Empty;
            }

            string avatarEnchant = string.Empty;
            string defaultStatus = Localization.Get("C1000");               //無附屬屬性

            // This method has three outcomes. With no enchant group, the item's plain description
            // is returned. With an empty group, the "C1000" text is returned. Otherwise each
            // enchant is formatted at the avatar's EnchantLV and joined: two enchants with the
            // default separator give "A, B".
            if (EnchantData.GroupData.ContainsKey(avatarData.EnchantID))
            {
                List<EnchantData> enchants = EnchantData.GroupData[avatarData.EnchantID];
                if (enchants.Count == 0)
                {
                    return defaultStatus;
                }

                for (int i = 0; i < enchants.Count; i++)
                {
                    string desc = Localization.Get(enchants[i].Desc);
                    avatarEnchant += ConvertEnchantDesc(desc, avatarData.EnchantLV, enchants[i]);
                    // The separator is added between entries only, never after the last one.
                    if (i != enchants.Count - 1)
                    {
                        avatarEnchant += splitChar;
                    }
                }
            }
            else
            {
                return Localization.Get("C" + itemID);
            }
            
            return avatarEnchant;
        }
        
        public static string GetFilterButtonIconSpriteName(int filterButtonType)
        {
            return _filterButtonSpriteGetter.ContainsKey(filterButtonType) ? _filterButtonSpriteGetter[filterButtonType] : string.Empty;
        }

        /// <summary>
        /// 查找ICONTABLE取得ICON資料名稱
        /// </summary>
        public static string GetIconSpriteName(int itemID)
        {
            // Icontable is keyed by the ID as a string, so the int is converted for both the
            // lookup and the read.
            return Icontable.Data.ContainsKey(itemID.ToString()) ? Icontable.Data[itemID.ToString()].IconID : string.Empty;
        }

        public static string GetCareerIcon(int careerType)
        {
            return _careerTypeToCareerIconNameDict.ContainsKey(careerType) ? _careerTypeToCareerIconNameDict[careerType] : string.Empty;
        }

        public static string GetTypeIconSpriteName(FilterUIType filterUIType, ItemType itemType, ItemFilterType filterType, int itemId)
        {
            // Resolves the item's filter value first, then looks up its sprite under the UI type.
            // A -1 from GetItemFilterType matches no key and ends as an empty string.
            return GetTypeIconSpriteName((int)filterUIType, ItemDataUtility.GetItemFilterType(itemType, itemId, filterType));
        }

        public static string GetTypeIconSpriteName(int filterUIType, int filterType)
        {
            if (!_filterUITypeToFilterTypeToSpriteNameDict.ContainsKey(filterUIType))
            {
                CommonLogger.Warn("[ItemDataUtility.GetTypeIconSpriteName] FilterUITypeToFilterTypeToSpriteNameDict not contain key [" + filterUIType + "]");
                return string.Empty;
            }

            return _filterUITypeToFilterTypeToSpriteNameDict[filterUIType].ContainsKey(filterType) ?
                _filterUITypeToFilterTypeToSpriteNameDict[filterUIType][filterType] : string.Empty;
        }

        /// <summary>
        /// 取得道具數量或精練等級
        /// </summary>
        public static string GetItemStatus(ItemBase item)
        {
            // 可疊加物品，數量
            if (item is IStackable)
                return (item as IStackable).StackNum.ToString();
            // 裝備，精練等級
            else if (EquipData.Data.ContainsKey(item.ItemID))
                return "Lv." + (item as Equip).EnhanceLevel;
            // 其他
            return string.Empty;
        }

        /// <summary>
        /// 取得強化當前/前總數(消耗品欄位)
        /// </summary>
        public static string GetEnhantCurrentAndTotalCountContent(Equip equip)
        {
            // Produces "applied/allowed", for example "2/3" when two enchants are on an equip
            // whose table allows three.
            string result = equip.EnchantOnEquipData.Count + "/" + EquipData.Data[equip.ItemID].EnchantNum;
            return result;
        }

        /// <summary>
        /// 取得道具精煉等級內容(背包強化面板)
        /// </summary>
        public static string GetEquipLevelContent(Equip equip)
        {
            // The cap is read from the next reforge step: with ReforgeNum 0 and EnhanceLevel 5,
            // this shows "Lv.5/" followed by ReforgeData[1].LevelLimit. That entry must exist for
            // the current ReforgeNum.
            string result = "Lv." + equip.EnhanceLevel + "/" + ReforgeData.Data[equip.ReforgeNum + 1].LevelLimit;
            return result;
        }

        /// <summary>
        /// 取得換裝位置內容
        /// </summary>
        public static string GetAvatarItemEquipPosLocalizeID(int posType)
        {
            return _avatarPosLocalizeIDGetter.ContainsKey(posType) ? _avatarPosLocalizeIDGetter[posType] : String.Empty;
        }

        /// <summary>
        /// 取得某道具藥水等級
        /// </summary>
        public static PotionType GetPotionType(int itemID)
        {
            if (itemID >= _hplowerLimit && itemID < _hpupperLimit)
                return PotionType.HPPotion;
            if (itemID >= _stlowerLimit && itemID < _stupperLimit)
                return PotionType.STPotion;
            return PotionType.Error;
        }

        /// <summary>
        /// 取得物品類型
        /// </summary>
        public static ItemType GetItemType(int itemID)
        {
            // Probe order decides the type of an ID present in several tables: Avatar wins over
            // Equip, and Equip over UnUsableItem. Everything else, including IDs in no table, is
            // UsableItem.
            if (AvatarGroupData.Data.ContainsKey(itemID))
            {
                return ItemType.Avatar;    //換裝類型
            }
            if (EquipData.Data.ContainsKey(itemID))
            {
                return ItemType.Equip;     //裝備類型
            }
            if (UnUsableItemData.Data.ContainsKey(itemID))
            {
                return ItemType.UnUsableItem;  //素材類型
            }

            return ItemType.UsableItem;
        }

        /// <summary>
        /// 取得某物品資訊UI類型
        /// </summary>
        public static InfoUIType GetItemInfoUIType(int itemID)
        {
            // Equip is probed before Avatar here, the reverse of GetItemType. The result is also
            // used as an array index by TurnOnItemInfoUIAysnc.
            if (EquipData.Data.ContainsKey(itemID))
            {
                return InfoUIType.Accessory;     //裝備顯示
            }
            if (AvatarGroupData.Data.ContainsKey(itemID))
            {
                return InfoUIType.Avatar;       //換裝顯示
            }
            return InfoUIType.Stackable;          //一般顯示
        }

        public static void ReleaseAllItemInfo()
        {
            if(_itemInfo == null)
            {
                return;
            }

            // The bool cast uses UnityEngine.Object's conversion, which is false for null or
            // already-destroyed objects, so only live pages are destroyed. Nulling the array
            // afterwards makes the next TurnOnItemInfoUIAysnc instantiate fresh pages.
            for (int i = 0; i < _itemInfo.Length; ++i)
            {
                if ((bool)_itemInfo[i])
                {
                    GameObject.Destroy(_itemInfo[i].gameObject);
                    _itemInfo[i] = null;
                }
            }

            _itemInfo = null;
        }

        /// <summary>
        /// Shows the item-info page for the item's InfoUIType. A cached page is turned on
        /// synchronously; otherwise the prefab is instantiated by a coroutine on mono, and the page
        /// is cached and turned on when it arrives. The callback fires once on either path,
        /// including when the download fails.
        /// </summary>
        public static void TurnOnItemInfoUIAysnc(int itemID, int stackNum, string localizeID, MonoBehaviour mono, Action callback = null)
        {
            //wrapper callback by null check
            Action callbackWrapper = () =>
            {
                if (callback != null)
                {
                    callback();
                    callback = null;
                }
            };

            // A local snapshot of the cache is captured by the instantiate lambda below and
            // written back to _itemInfo once the page exists.
            BaseItemInfoNew[] itemInfos = _itemInfo;           //道具資訊頁面
            int itemInfoType = (int)GetItemInfoUIType(itemID); //道具資訊頁面類別
            //如果存在
            if (itemInfos != null &&
                itemInfos[itemInfoType] != null)
            {
                // localizeID is passed only to the Stackable page; the equip and avatar pages
                // receive an empty string.
                itemInfos[itemInfoType].TurnOn(itemID, stackNum, itemInfoType == (int)(InfoUIType.Stackable) ? localizeID : String.Empty);
                callbackWrapper();
                callbackWrapper = null;
                return;
            }

            //建立時Callback，如果該道具資訊頁面為null，要先實例化顯示
            ResourceManager.GameObjectCallback instantiateCallback = (downloadItem, listParams) =>
            {
                // On a failed download, the page is not cached and the caller is still notified.
                if (downloadItem == null)
                {
                    CommonLogger.Error("[ItemDataUtility.TurnOnItemInfoUIAysnc] downloadItem is null");
                    {
                        callbackWrapper();
                        callbackWrapper = null;
                    }
                    return;
                }

                if (itemInfos == null)
                {
                    // The array is sized to the number of prefab names, so every InfoUIType index
                    // has a slot.
                    itemInfos = new BaseItemInfoNew[_itemInfoPrefabNames.Length];
                }
                _itemInfo = itemInfos;
                
                itemInfos[itemInfoType] = downloadItem.GetComponent<BaseItemInfoNew>();
                itemInfos[itemInfoType].TurnOn(itemID, stackNum, itemInfoType == (int)(InfoUIType.Stackable) ? localizeID : String.Empty);

                callbackWrapper();
                callbackWrapper = null;

            };

            // Picks the prefab by InfoUIType index and loads "ResourcesAB/CommonUINew/<name>"
            // under "UI Root". The coroutine runs on mono, so mono must be active for the page to
            // appear.
            string prefabName = _itemInfoPrefabNames[itemInfoType];
            mono.StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(mono.gameObject, instantiateCallback, "ResourcesAB/CommonUINew/" + prefabName, "UI Root"));
        }

        //取得強化列表全部強化項目
        public static ArrayList GetEnchantListOverview(int itemid)
        {
            // Walks two levels of weighted lists. The equip's enchant list yields group IDs, each
            // group yields effect IDs, and for each effect ID with EnchantData only its first
            // entry is added. Two groups with three known effects each give six entries. The equip
            // ID must exist in EquipData.
            ArrayList enchantAray = new ArrayList();                //放強化項目的arraylist

            EquipData data = EquipData.Data[itemid];                //抓到這個物件的資料(版表)
            List<WeightedData> Weightdata = data.EnchantData.DataList;      //可強化效果群組ID
            for (int i = 0; i < Weightdata.Count; i++)
            {
                // The weighted Content value is cast to int to serve as the key into EnchantGroup.
                int groupID = (int)Weightdata[i].Content;                                   //強化效果群組table內容
                if (EnchantGroup.DataDict.ContainsKey(groupID))
                {
                    WeightedDataList d = EnchantGroup.DataDict[groupID];    //抓出賦予某效果群組ID的內容
                    List<WeightedData> effectdata = d.DataList;             //取出群組ID裡面的資料
                    for (int j = 0; j < effectdata.Count; j++)
                    {
                        int effectID = (int)effectdata[j].Content;          //強化效果ID
                        if (EnchantData.GroupData.ContainsKey(effectID))
                        {
                            enchantAray.Add(EnchantData.GroupData[effectID][0]);        //將強化效果群組中一項挑出來(遠古)加到ArrayList
                        }
                    }
                }
            }
            return enchantAray;
        }

        //取得強化列表目前裝備擁有的強化項目
        public static List<string> GetEnchantListNow(Equip equipinfo)
        {
            // Returns one string per enchant on the equip. EnchantLV is 1-based, hence the -1
            // index into EnchantVal. Every effect in the enchant's group is formatted at that
            // level and joined with ",". The enchant ID must be present in EnchantData.GroupData.
            List<string> enchantList = new List<string>();
            for (int i = 0; i < equipinfo.EnchantOnEquipData.Count; i++)
            {
                int id = equipinfo.EnchantOnEquipData[i].EnchantID;
                int level = equipinfo.EnchantOnEquipData[i].EnchantLV - 1;
                List<EnchantData> equip = EnchantData.GroupData[id];
                string oneEnchantTotal = string.Empty;
                string temp = string.Empty;
                for (int j = 0; j < equip.Count; j++)
                {
                    temp = Localization.Get(equip[j].Desc);
                    // Both the ASCII "%" and the full-width "％" mark a percent text, whose raw
                    // value is stored scaled by 100: a stored 1500 is formatted as 15.
                    if (temp.Contains("%") || temp.Contains("％"))
                    {
                        temp = string.Format(temp, equip[j].EnchantVal[level] / 100f);
                    }
                    else
                    {
                        temp = string.Format(temp, equip[j].EnchantVal[level]);
                    }
                    if (j == 0)
                    {
                        oneEnchantTotal = temp;
                    }
                    else
                    {
                        oneEnchantTotal = oneEnchantTotal + "," + temp;
                    }
                }
                enchantList.Add(oneEnchantTotal);
            }

            return enchantList;
        }

        public static string GetAtlasName(int itemType, int itemID)
        {
            // Avatars pick their atlas from the position type and throw for positions not in the
            // map; call HasAvatarAtlas first. Equips use "UIicon_Accessory", and all other types
            // use "UIicon_01".
            if (itemType == (int)(ItemType.Avatar))  //換裝類型
            {
                return _avatarPosToAtlasNameDict[AvatarGroupData.GetAvatarPosType(itemID)];
            }
            return itemType == (int)(ItemType.Equip) ? "UIicon_Accessory" : "UIicon_01";    //裝備類型、默認
        }

        public static bool HasAvatarAtlas(int itemID)
        {
            return _avatarPosToAtlasNameDict.ContainsKey(AvatarGroupData.GetAvatarPosType(itemID));
        }

        public static bool IsEquipping(ItemBase item)
        {
            if (item is IEquipable)
                return (item as IEquipable).IsEquiping();
            return false;
        }

        public static bool IsSubEquipping(ItemBase itemBase)
        {
            // Matching is done by container position, not by item ID, so two copies of the same
            // item are told apart by where they sit.
            int itemPos = itemBase.Container.ContainerPos;
            if (CurrentSubAvatarData != null)
            {
                foreach (var eqKVP in CurrentSubAvatarData)
                {
                    foreach (var subAvatarKVP in eqKVP.Value)
                    {
                        if (subAvatarKVP.Value.ItemPos == itemPos)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 取得「是否可放提升區」
        /// </summary>
        public static int IsDrop(int itemID)
        {
            // Tables are probed in the order Usable, UnUsable, Equip, Avatar, and the first one
            // containing the ID supplies the value. Avatars map their IsDecompose flag onto the
            // IsMoveToShortCut values. An ID found in no table returns 1.
            if (UsableItemData.Data.ContainsKey(itemID))
                return UsableItemData.Data[itemID].IsThrow;
            if (UnUsableItemData.Data.ContainsKey(itemID))
                return UnUsableItemData.Data[itemID].IsThrow;
            if (EquipData.Data.ContainsKey(itemID))
                return EquipData.Data[itemID].IsThrow;
            if (AvatarGroupData.Data.ContainsKey(itemID))
                return AvatarGroupData.Data[itemID].IsDecompose ? (int)IsMoveToShortCut.Yes : (int)IsMoveToShortCut.No;

            return 1;
        }

        public static bool IsItem(string itemID)
        {
            int result;
            // Non-numeric text such as "abc" returns false without touching the tables.
            if (int.TryParse(itemID, out result))
            {
                return IsItem(result);
            }
            return false;
        }

        public static bool IsItem(int itemID)
        {
            if (AvatarGroupData.Data.ContainsKey(itemID) ||
                EquipData.Data.ContainsKey(itemID) ||
                UnUsableItemData.Data.ContainsKey(itemID) ||
                UsableItemData.Data.ContainsKey(itemID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 取得「是否0移動區顯示」
        /// 「2」表示該值未設定
        /// </summary>
        public static int IsInShortCut(int itemID)
        {
            // Only usable items carry this setting; every other ID, known or not, reports No.
            if (UsableItemData.Data.ContainsKey(itemID))
                return UsableItemData.Data[itemID].IsMoveToShortCut;
            return (int)IsMoveToShortCut.No;
        }

        /// <summary>
        /// 設備按鈕的文字
        /// </summary>
        public static void SetButtonEquipLabel(bool isEquipping, UILabel equipLabel)
        {
            // Localization key "142" is shown while the item is equipped and "141" otherwise.
            UIUtility.SetLabelText(equipLabel, isEquipping ? Localization.Get("142") : Localization.Get("141"));
        }

        /// <summary>
        /// 顯示物品是否有綁定
        /// </summary>
        public static void SetBindSetting(ItemBase item, UILabel label)
        {
            if (item.IsBind())
            {
                label.text = Localization.Get("404");
                label.color = Color.red;
            }
            else
            {
                label.text = Localization.Get("403");
                label.color = Color.green;
            }
            // Trimming happens after the text is chosen, so surrounding whitespace in either
            // localized string is removed.
            label.text = label.text.Trim();
        }

        //UITable星星強化資訊設定 顯示個數強化星星
        public static void SetStar(UISprite[] starSprite, int quality)
        {
            if (starSprite == null)
            {
                CommonLogger.Error("[ItemDataUtility.SetStar] StarSprite is null");
                return;
            }

            // Shows the first `quality` sprites and hides the rest. With five sprites and quality
            // 3, indices 0 to 2 are shown and 3 to 4 hidden. Quality 0 or below hides all of them,
            // and quality at or above the length shows all of them.
            for (int j = 0; j <= starSprite.Length - 1; j++)    //強制顯示個數強化星星
            {
                starSprite[j].gameObject.SetActive(j < quality ? true : false);
            }
        }

        /// <summary>
        /// 掉落地圖資訊設定
        /// </summary>
        public static void SetDropOutItem(UILabel label, int itemID)
        {
            if (!SceneMain.SceneDropOutItemID.ContainsKey(itemID))
            {
                CommonLogger.Error("[ItemDataUtility.SetDropOutItem] SceneMain.SceneDropOutItemID not contain key [" + itemID + "]");
                return;
            }

            // Builds a list of scene names joined by "、". IDs missing from SceneMain.Data are
            // skipped and do not advance index. The separator is left off once index reaches the
            // set's count minus one.
            HashSet<int> dropOutItemID = SceneMain.SceneDropOutItemID[itemID];
            string dropOutContent = string.Empty;
            int index = 0;
            foreach (int mainID in dropOutItemID)
            {
                if (!SceneMain.Data.ContainsKey(mainID)) {
                    continue;
                }
                SceneMain tempSceneMain = SceneMain.Data[mainID];

                dropOutContent += Localization.Get(tempSceneMain.Name) + ((index == dropOutItemID.Count - 1) ? string.Empty : "、");
                index++;
            }
            // The scene names are wrapped in the label's color-tag markup: "[FFCC22]" opens the
            // color and "[-]" closes it.
            label.text = "生產素材可以在[FFCC22]" + dropOutContent + "[-]取得。";
        }

        public static Color GetEnchantRareColor(int rare)
        {
            // Rarity 2 reads the constant "EnchantRare2", whose Value01 to Value03 supply red,
            // green and blue on a 0–255 scale. A missing constant yields white.
            string rarekindID = "EnchantRare" + rare;
            if (!Constant.Data.ContainsKey(rarekindID))
            {
                CommonLogger.Error("[ItemDataUtility.SetEnchantRareColor] Constant not contain key [" + rarekindID + "]");
                return Color.white;
            }

            Constant rarekind = Constant.Data[rarekindID];
            return ConvertColor(rarekind.Value01, rarekind.Value02, rarekind.Value03);
        }

        /// <summary>
        /// 0~255數值轉換Color
        /// </summary>
        public static Color ConvertColor(int r, int g, int b)
        {
            float max = 255f;
            // Each channel is divided by 255: (255, 128, 0) becomes about (1, 0.502, 0). Alpha
            // stays at the three-argument constructor's default of 1.
            return new Color(r / max, g / max, b / max);
        }

        /// <summary>
        /// enchantLevel is 1-based: level 1 reads EnchantVal[0]. A level of 0 or below, or one past
        /// the table, throws. Percent texts divide the stored value by 100.
        /// </summary>
        public static string ConvertEnchantDesc(string desc, int enchantLevel, EnchantData enchantData)
        {
            if (desc.Contains("%") || desc.Contains("％"))
            {
                return string.Format(desc, enchantData.EnchantVal[enchantLevel - 1] / 100f);
            }
            return string.Format(desc, enchantData.EnchantVal[enchantLevel - 1]);
        }

        public static void SetEnhantInfo(UILabel[] enhantDescription, Equip equip)
        {
            // Each label gets one enchant's joined description. Labels past the enchant count are
            // cleared, and enchants past the label count are not shown.
            List<string> equipsEnhant = GetEnchantListNow(equip);
            for (int i = 0; i < enhantDescription.Length; i++)
            {
                enhantDescription[i].text = i < equipsEnhant.Count ? equipsEnhant[i] : string.Empty;
            }
        }

        public static void SetEnhantInfo(UILabel[] enhantDescription, int equipID)
        {
            if (!EquipData.Data.ContainsKey(equipID))
            {
                CommonLogger.Error("[ItemDataUtility.SetEnhantInfo] EquipData not contain key [" + equipID + "]");
                return;
            }

            var equipData = EquipData.Data[equipID];
            // Unlike the Equip overload, this reads the table's initial enchant group and puts
            // each entry of that single group on its own label, always at level index 0. With no
            // such group, every label is cleared.
            var EnchantDatas = EnchantData.GroupData.ContainsKey(equipData.EnchantInitID) ?
                EnchantData.GroupData[equipData.EnchantInitID] : null;
            
            for (int i = 0; i < enhantDescription.Length; i++)
            {
                if(EnchantDatas == null || i >= EnchantDatas.Count)
                {
                    enhantDescription[i].text = string.Empty;
                }
                else if (i < EnchantDatas.Count)
                {
                    string temp = Localization.Get(EnchantDatas[i].Desc);
                    if (temp.Contains("%") || temp.Contains("％"))
                    {
                        temp = string.Format(temp, EnchantDatas[i].EnchantVal[0] / 100f);
                    }
                    else
                    {
                        temp = string.Format(temp, EnchantDatas[i].EnchantVal[0]);
                    }
                    enhantDescription[i].text = temp;
                }
            }
        }

        public static void SetCombatAttrData(int itemID, UILabel[] statusName, UILabel[] originalStatus)
        {
            if (!EquipData.Data.ContainsKey(itemID))
            {
                CommonLogger.Error("[ItemDataUtility.SetCombatAttrData] EquipData not contain key [" + itemID + "]");
                return;
            }

            EquipData equipData = EquipData.Data[itemID];
            SetCombatAttrData(equipData, statusName, originalStatus);
        }

        /// <summary>
        /// 設定某EquipData能力值(目前等級)
        /// </summary>
        public static void SetCombatAttrData(EquipData equipData, UILabel[] statusName, UILabel[] originalStatus)
        {
            // index counts only shown attributes, so labels fill consecutively and skipped
            // attributes leave no gap. Both arrays need at least as many labels as there are shown
            // attributes. Labels past the last shown one keep their old text.
            int index = 0;
            foreach (KeyValuePair<string, int> item in equipData.CombatAttrData)
            {
                if (_attributeNameGetter.ContainsKey(item.Key) && index < equipData.CombatAttrData.Count)
                {
                    if (item.Value != 0)
                    {
                        statusName[index].text = _attributeNameGetter[item.Key];
                        originalStatus[index].text = equipData.CombatAttrData[item.Key].ToString();
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// 設定基礎能力值(實際等級)
        /// </summary>
        public static void SetCombatAttrData(Equip equip, UILabel[] statusName, UILabel[] originalStatus)
        {
            int index = 0;
            EquipData equipData = EquipData.Data[equip.ItemID];
            foreach (KeyValuePair<string, int> item in equipData.CombatAttrData)
            {
                if (_attributeNameGetter.ContainsKey(item.Key) && index < equipData.CombatAttrData.Count)
                {
                    if (item.Value != 0)
                    {
                        statusName[index].text = _attributeNameGetter[item.Key];
                        // Same selection as the EquipData overload, but each value includes the
                        // equip's reforge and enhance bonus through CountValue.
                        originalStatus[index].text = CountValue(equip, item.Key).ToString();
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// 設定EquipData中實裝的能力值
        /// </summary>
        public static void SetCombatAttrDataByLevel(Equip equip, int level, UILabel[] status)
        {
            // Shows each attribute as it would be at the given enhance level, using the equip's
            // actual ReforgeNum. A negative level shows the plain table value.
            int index = 0;
            EquipData equipData = EquipData.Data[equip.ItemID];
            foreach (KeyValuePair<string, int> item in equipData.CombatAttrData)
            {
                if (_attributeNameGetter.ContainsKey(item.Key) && index < equipData.CombatAttrData.Count)
                {
                    if (item.Value != 0)
                    {
                        float addValue = 0;
                        if (level >= 0)
                        {
                            EnhanceAbility dataInstance = EnhanceAbility.GetInstance(equipData.CareerLimit, equipData.EnhanceAccessoryKind, equipData.Quality, level);
                            if (dataInstance == null)
                            {
                                // Any missing lookup skips the attribute without advancing index,
                                // so later attributes move up one label. CountValue instead falls
                                // back to the base value in similar cases.
                                continue;
                            }
                            if (!equipData.ReforgeCombatAttrData.ContainsKey(item.Key))
                            {
                                Debug.LogError("[ItemDataUtility.SetCombatAttrDataByLevel]equipData.ReforgeCombatAttrData.ContainsKey(" + item.Key + ") is false");
                                continue;
                            }
                            if (!dataInstance.EnhanceAttrTable.ContainsKey(item.Key))
                            {
                                Debug.LogError("[ItemDataUtility.SetCombatAttrDataByLevel]dataInstance.EnhanceAttrTable.ContainsKey(" + item.Key + ") is false");
                                continue;
                            }
                            if (!EnhanceGroupData.Data.ContainsKey(equipData.EnhanceGroup))
                            {
                                Debug.LogError("[ItemDataUtility.SetCombatAttrDataByLevel]EnhanceGroupData.Data.ContainsKey(" + equipData.EnhanceGroup + ") is false");
                                continue;
                            }
                            if (!EnhanceGroupData.Data[equipData.EnhanceGroup].enhanceAttrData.ContainsKey(item.Key))
                            {
                                Debug.LogError("[ItemDataUtility.SetCombatAttrDataByLevel]EnhanceGroupData.Data[equipData.EnhanceGroup].enhanceAttrData.ContainsKey(" + item.Key + ") is false");
                                continue;
                            }
                            // The bonus is reforge gain times ReforgeNum plus the enhance table
                            // value times the group multiplier. With base 100, reforge gain 5,
                            // ReforgeNum 2, table 3 and multiplier 4, the label shows 100 + 10 +
                            // 12 = 122. The sum is truncated to int.
                            addValue = equipData.ReforgeCombatAttrData[item.Key] * equip.ReforgeNum + dataInstance.EnhanceAttrTable[item.Key] * EnhanceGroupData.Data[equipData.EnhanceGroup].enhanceAttrData[item.Key];
                        }

                        status[index].text = ((int)(equipData.CombatAttrData[item.Key] + addValue)).ToString();
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// 設定兩件裝備的能力值差異
        /// </summary>
        public static void SetCombatAttrDiff(Equip currentEquip, Equip selectEquip, UILabel[] diff)
        {
            // Clearing first means labels beyond the compared attributes end up empty.
            SetLabelClear(diff);

            // Only the selected equip's positive attributes are compared, in the dictionary's
            // enumeration order. diff needs one label per compared attribute.
            Dictionary<string, float> selAttr = GetCombatAttrDict(selectEquip.ItemID);
            int index = 0;
            foreach (var item in selAttr)
            {
                // With nothing currently equipped, every attribute compares against 0, so each
                // difference equals the selected value.
                float playerVal = currentEquip == null ? 0 : CountValue(currentEquip, item.Key);
                float selectVal = CountValue(selectEquip, item.Key);
                float diffValue = selectVal - playerVal;
                int diffCompareType = diffValue == 0 ? (int)(Is_Diff.NOTDIFF)  /* 相同 */ :
                                        diffValue > 0 ? (int)(Is_Diff.UP)   /* 強化 */ : (int)(Is_Diff.DOWN); /* 弱化 */
                SetDiffLabel(diffCompareType, diffValue, diff[index]);
                index++;
            }
        }

        /// <summary>
        /// 設定兩件裝備的能力值差異 [INTO_WEAPON_REPLACE]
        /// </summary>
        public static void SetCombatAttrDiff(Equip currentEquip, int itemID, UILabel[] diff)
        {
            SetLabelClear(diff);

            Dictionary<string, float> selAttr = GetCombatAttrDict(itemID);
            int index = 0;
            foreach (var item in selAttr)
            {
                // This overload compares the candidate's raw table values against the current
                // equip's computed values: table 120 against computed 100 gives "(+20)". A null
                // currentEquip makes CountValue log an error and return 0.
                float playerVal = CountValue(currentEquip, item.Key);
                float selectVal = item.Value;
                float diffValue = selectVal - playerVal;
                int diffCompareType = diffValue == 0 ? (int)(Is_Diff.NOTDIFF)  /* 相同 */ :
                                        diffValue > 0 ? (int)(Is_Diff.UP)   /* 強化 */ : (int)(Is_Diff.DOWN); /* 弱化 */
                SetDiffLabel(diffCompareType, diffValue, diff[index]);
                index++;
            }
        }

        /// <summary>
        /// 清除UILabel
        /// </summary>
        /// <param name="label"></param>
        public static void SetLabelClear(UILabel[] label)
        {
            for (int i = 0; i < label.Length; i++)
            {
                label[i].text = string.Empty;
            }
        }

        /// <summary>
        /// 設定能力值差異的Label
        /// </summary>
        public static void SetDiffLabel(int diffCompareType, float diff, UILabel label)
        {
            // A negative diff already carries its minus sign, so DOWN renders "(-5)", while UP
            // adds "+" itself. A compare type outside the three cases leaves the label untouched.
            switch (diffCompareType)
            {
                case (int)(Is_Diff.UP): /* 強化 */
                    label.text = "(+" + diff + ")";
                    label.color = Color.green;
                    break;
                case (int)(Is_Diff.NOTDIFF) /* 相同 */:
                    label.text = "--";
                    label.color = Color.white;
                    break;
                case (int)(Is_Diff.DOWN): /* 弱化 */
                    label.text = "(" + diff + ")";
                    label.color = Color.red;
                    break;
            }
        }

        /// <summary>
        /// ItemInfo_Avatar 設定性別資訊
        /// </summary>
        public static void SetGenderInfo(int gender ,UISprite[] sprite)
        {
            if (gender == -1)
            {
                CommonLogger.Error("[ItemDataUtility.SetGenderInfo] Invalid gender [" + gender + "]");
                return;
            }

            // For both genders, sprite[1] shows the female icon and sprite[0] the male icon. For a
            // single gender, only sprite[0] is set and sprite[1] is left as it was. A gender other
            // than 0, 1, -1 or BOTH throws at the dictionary lookup.
            if (gender == (int)(Gender.BOTH))  //男女
            {
                sprite[1].gameObject.SetActive(true);
                sprite[1].spriteName = "60670083"; //女
                sprite[0].spriteName = "60670084"; //男
            }
            else
            {
                sprite[0].spriteName = _avatarGenderSpriteGetter[gender];
            }
            sprite[0].gameObject.SetActive(true);
        }

        public static void SetMaxUpAttrDiff(Equip equip, UILabel[] newValue, UILabel[] addValue)
        {
            // Attribute maps for the current reforge step and the next one come from
            // MainUIMediator. Both must contain every displayed attribute key.
            Dictionary<string, float> curAttr = MainUIMediator.Instance.GetAttrReforgeLv(equip.ReforgeNum);// 當前的能力值
            Dictionary<string, float> maxAttr = MainUIMediator.Instance.GetAttrReforgeLv(equip.ReforgeNum + 1);// 升級後的能力

            //當精練等級等於目前的最大等級，則把RS.預估升級後的能力值 指定為當前的能力值
            if (equip.ReforgeNum >= EquipData.Data[equip.ItemID].ReforgeNum)
            {
                maxAttr = MainUIMediator.Instance.GetAttrReforgeLv(equip.ReforgeNum);
            }

            EquipData equipData = EquipData.Data[equip.ItemID];
            int index = 0;
            foreach (var item in equipData.CombatAttrData)
            {
                if (_attributeNameGetter.ContainsKey(item.Key) && index < equipData.CombatAttrData.Count)
                {
                    if (item.Value != 0)
                    {
                        // Labels use the same compact indexing as SetCombatAttrData. Both values
                        // are truncated to int before display.
                        newValue[index].text = ((int)(maxAttr[item.Key])).ToString();
                        addValue[index].text = ((int)(maxAttr[item.Key] - curAttr[item.Key])).ToString();
                        index++;
                    }
                }
            }
        }

        public static void SetItemIconAtlas(int itemID, int itemType, MonoBehaviour owner, UIPrefabManager.UnityObjectCallback bundleCallback)
        {
            // Avatar items whose position has no atlas are logged and skipped. Otherwise the atlas
            // at "ResourcesAB/Atlas/<name>" is loaded in a coroutine on owner, and bundleCallback
            // receives the result.
            if (itemType == (int)(ItemType.Avatar) && !_avatarPosToAtlasNameDict.ContainsKey(AvatarGroupData.GetAvatarPosType(itemID)))  //換裝類型
            {
                CommonLogger.Error("[BackPackItemBehaviorNew.SetIcon] _avatarPosToAtlasNameDict not contain key");
                return;
            }
            owner.StartCoroutine(Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(owner.gameObject,
                                                                                        bundleCallback,
                                                                                        "ResourcesAB/Atlas/" + GetAtlasName(itemType, itemID)));
        }

        /// <summary>
        /// Same load, with the atlas named directly by the caller and no avatar check.
        /// </summary>
        public static void SetItemIconAtlas(string atlasName, MonoBehaviour owner, UIPrefabManager.UnityObjectCallback bundleCallback)
        {
            owner.StartCoroutine(Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(owner.gameObject,
                                                                                        bundleCallback,
                                                                                        "ResourcesAB/Atlas/" + atlasName));
        }


        /// <summary>
        /// The quality and filter-type helpers below share one rule: an ID missing from the table
        /// returns 1.
        /// </summary>
        private static int GetEquipQuality(int itemID)
        {
            return EquipData.Data.ContainsKey(itemID) ? EquipData.Data[itemID].Quality : 1;
        }
        private static int GetUsableQuality(int itemID)
        {
            return UsableItemData.Data.ContainsKey(itemID) ? UsableItemData.Data[itemID].Quality : 1;
        }
        private static int GetUnUsableQuality(int itemID)
        {
            return UnUsableItemData.Data.ContainsKey(itemID) ? UnUsableItemData.Data[itemID].Quality : 1;
        }
        private static int GetAvatarQuality(int itemID)
        {
            return AvatarGroupData.Data.ContainsKey(itemID) ? AvatarGroupData.Data[itemID].Quality : 1;
        }

        private static int GetEquipFilterType(int itemID)
        {
            return EquipData.Data.ContainsKey(itemID) ? EquipData.Data[itemID].SelectType : 1;
        }
        private static int GetUsableFilterType(int itemID)
        {
            return UsableItemData.Data.ContainsKey(itemID) ? UsableItemData.Data[itemID].FilterType : 1;
        }
        private static int GetUnUsableFilterType(int itemID)
        {
            return UnUsableItemData.Data.ContainsKey(itemID) ? UnUsableItemData.Data[itemID].FilterType : 1;
        }
        private static int GetAvatarFilterType(int itemID)
        {
            return AvatarGroupData.Data.ContainsKey(itemID) ? AvatarGroupData.Data[itemID].SelectType : 1;
        }

        /// <summary>
        /// Unlike the helpers above, the Decoration and Avatar filter values return -1 with an
        /// error log for an unknown ID.
        /// </summary>
        private static int GetAccessoryFilterValue(int itemID)
        {
            if (!EquipData.Data.ContainsKey(itemID))
            {
                CommonLogger.Error("[ItemDataUtility.GetAccessoryFilterValue] EquipData not contain key [" + itemID + "]");
                return -1;
            }

            return EquipData.Data[itemID].FilterValue;
        }
        private static int GetAvatarEquipFilterValue(int itemID)
        {
            if (!AvatarGroupData.Data.ContainsKey(itemID))
            {
                CommonLogger.Error("[ItemDataUtility.GetAvatarEquipFilterValue] AvatarGroupData not contain key [" + itemID + "]");
                return -1;
            }

            return AvatarGroupData.Data[itemID].FilterValue;
        }

        /// <summary>
        /// Only attributes greater than zero are kept, so zero and negative entries are never
        /// compared in SetCombatAttrDiff. The ID must exist in EquipData.
        /// </summary>
        private static Dictionary<string, float> GetCombatAttrDict(int itemID)
        {
            Dictionary<string, float> attributeList = new Dictionary<string, float>();
            EquipData equipData = EquipData.Data[itemID];
            foreach (var pKVP in equipData.CombatAttrData)
            {
                if (pKVP.Value > 0)
                {
                    float value;
                    value = pKVP.Value;
                    attributeList[pKVP.Key] = value;
                }
            }
            return attributeList;
        }

        /// <summary>
        /// Returns the base value plus reforge gain times ReforgeNum plus the enhance table value
        /// times the group multiplier, truncated to int. With base 50, gain 2, ReforgeNum 3, table
        /// 4 and multiplier 1.5, the result is 50 + (int)(6 + 6) = 62. A null equip returns 0. A
        /// missing attribute returns 0. A missing reforge entry or enhance group returns the base
        /// value.
        /// </summary>
        private static int CountValue(Equip equip, string attrName)
        {
            if (equip == null)
            {
                Debug.LogError("[ItemDataUtility.CountValue]equip is null");
                return 0;
            }
            EquipData equipData = EquipData.Data[equip.ItemID];
            if (!equipData.CombatAttrData.ContainsKey(attrName))
            {
                Debug.LogError("[ItemDataUtility.CountValue]ContainsKey(" + attrName + ") is null");
                return 0;
            }
            if (!equipData.ReforgeCombatAttrData.ContainsKey(attrName) || !EnhanceGroupData.Data.ContainsKey(equipData.EnhanceGroup))
            {
                // When the attribute has no reforge entry or the equip's enhance group is missing,
                // the result is the base table value with no bonus.
                return equipData.CombatAttrData[attrName];
            }

            int value = equipData.CombatAttrData[attrName];
            float addValue = 0;
            // A negative enhance level, or no EnhanceAbility row for the equip's career, kind,
            // quality and level, leaves the bonus at 0, so the base value is returned.
            if (equip.EnhanceLevel >= 0)
            {
                EnhanceAbility dataInstance = EnhanceAbility.GetInstance(equipData.CareerLimit, 
                                                                        equipData.EnhanceAccessoryKind, 
                                                                        equipData.Quality, 
                                                                        equip.EnhanceLevel);
                if (dataInstance != null)
                {
                    addValue = equipData.ReforgeCombatAttrData[attrName] * equip.ReforgeNum + 
                        dataInstance.EnhanceAttrTable[attrName] * EnhanceGroupData.Data[equipData.EnhanceGroup].enhanceAttrData[attrName];
                }
            }

            return value + (int)addValue;
        }
        #endregion 物品類
    }
}
