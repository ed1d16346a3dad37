/*
 * Sorts inventory item lists for item pages, entered through GetSortedItemData. With no page it
 * applies one filter-sort list sorter. Otherwise it builds one combined comparison: on avatar and
 * manufacture pages equipped items come first, then the chosen filter comparer, then the page's
 * own tie-break chain. Each filter sort name has two overloads, a pairwise comparer and a list
 * wrapper that sorts in place with it, and each dictionary picks the overload that matches its
 * delegate type. The caller's list is reordered in place and also copied into the returned
 * ArrayList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class ItemSortUtility
    {
        /// <summary>
        /// 道具排序，不分頁面使用之排序規則
        /// </summary>
        private static Dictionary<FilterSortType, Func<List<ItemBase>, List<ItemBase>>> _sortedListGetter = new Dictionary<FilterSortType, Func<List<ItemBase>, List<ItemBase>>>()
        {
            { FilterSortType.TimeNear, GetTimeNearList },
            { FilterSortType.TimeFar, GetTimeFarList },
            { FilterSortType.QualityHigh, GetQualityHighList },
            { FilterSortType.QualityLow, GetQualityLowList },
            { FilterSortType.NameHigh, GetNameHighList },
            { FilterSortType.NameLow, GetNameLowList },
            { FilterSortType.LevelHigh, GetLevelHighList },
            { FilterSortType.LevelLow, GetLevelLowList }
        };
        /// <summary>
        /// 道具排序，分頁面使用之排序規則
        /// </summary>
        private static Dictionary<FilterSortType, Func<ItemBase, ItemBase, int>> _sortedListGetterUseByPageType = new Dictionary<FilterSortType, Func<ItemBase, ItemBase, int>>()
        {
            // The default sort leaves the order to the page's own rules.
            { FilterSortType.Default, (x, y) => 0 },
            { FilterSortType.TimeNear, GetTimeNearList },
            { FilterSortType.TimeFar, GetTimeFarList },
            { FilterSortType.QualityHigh, GetQualityHighList },
            { FilterSortType.QualityLow, GetQualityLowList },
            { FilterSortType.NameHigh, GetNameHighList },
            { FilterSortType.NameLow, GetNameLowList },
            { FilterSortType.LevelHigh, GetLevelHighList },
            { FilterSortType.LevelLow, GetLevelLowList }
        };

        /// <summary>
        /// 道具排序，個別頁面使用之第二優先之排序規則
        /// </summary>
        private static Dictionary<PageType, Func<ItemBase, ItemBase, int>> _sortedListGetterByPageType = new Dictionary<PageType, Func<ItemBase, ItemBase, int>>()
        {
            { PageType.BegPage, GetBegPageSortedList },
            { PageType.AvatarPage, GetAvatarPageSortedList },
            { PageType.ManufacturePage, GetManufacturePageSortedList }
        };

        /// <summary>
        /// The caller's list is reordered in place, and the returned ArrayList is a new collection
        /// holding the same item references.
        /// </summary>
        public static ArrayList GetSortedItemData(FilterSortType filterType, List<ItemBase> cellList, PageType curPageType)
        {
            if (curPageType == PageType.None)
            {
                // A filter type with no entry here, such as Default, leaves the list in its
                // incoming order.
                cellList = _sortedListGetter.ContainsKey(filterType) ? _sortedListGetter[filterType](cellList) : cellList;
            }
            else
            {
                cellList = GetSortedItemListByPageType(filterType, curPageType, cellList);
            }

            // Copying into an ArrayList gives callers a non-generic collection that later changes
            // to the list do not alter.
            return new ArrayList(cellList);
        }

        /// <summary>
        /// 道具頁面使用之排序
        /// </summary>
        private static List<ItemBase> GetSortedItemListByPageType(FilterSortType curSortType, PageType curPagetype, List<ItemBase> curCellList)
        {
            // Both lookups are checked before sorting, so a page or filter without an entry logs
            // an error and returns the list unsorted instead of throwing inside the comparison.
            if (_sortedListGetterByPageType.ContainsKey(curPagetype) == false)
            {
                CommonLogger.Error("[ItemSortUtility.GetSortedItemListByPageType] _sortedListGetterByPageType not contain key [" + curPagetype + "]");
                return curCellList;
            }
            if (_sortedListGetterUseByPageType.ContainsKey(curSortType) == false)
            {
                CommonLogger.Error("[ItemSortUtility.GetSortedItemListByPageType] _sortedListGetterUseByPageType not contain key [" + curSortType + "]");
                return curCellList;
            }

            // List.Sort is not stable, so items that every rule below ranks equal can end up in
            // any relative order.
            curCellList.Sort((ItemBase x, ItemBase y) =>
            {
                // The equipped-first rule runs ahead of every filter choice, so on these two pages
                // an equipped item precedes an unequipped one even under a name or quality sort.
                if (curPagetype == PageType.AvatarPage || curPagetype == PageType.ManufacturePage)
                {
                    // Equip state decides only when both items are IEquipable; otherwise the
                    // comparison falls through to the filter rule.
                    if (x is IEquipable && y is IEquipable)
                    {
                        var xEquiping = (x as IEquipable).IsEquiping();
                        var yEquiping = (y as IEquipable).IsEquiping();

                        if (xEquiping != yEquiping)
                        {
                            // An equipped x returns -1, placing it before an unequipped y.
                            return xEquiping ? -1 : 1;
                        }
                    }
                }
                // The filter comparer ranks first; Default always returns 0, so under it the page
                // rule alone orders items.
                var a = _sortedListGetterUseByPageType[curSortType](x, y);
                if (a != 0)
                {
                    return a;
                }
                // The page rule only breaks ties left by the filter comparer.
                var b = _sortedListGetterByPageType[curPagetype](x, y);
                if (b != 0)
                {
                    return b;
                }

                return 0;
            });

            return curCellList;
        }
		
		/// <summary>
		/// 取得乞求頁面的排序規則
		/// </summary>
        private static int GetBegPageSortedList(ItemBase x, ItemBase y)
        {
            // Groups items by source type in ascending enum value order.
            if (x.SrcType != y.SrcType)
            {
                var xType = (int)(x.SrcType);
                var yType = (int)(y.SrcType);
                // Any source-type difference returns -1 or 1 at once, so the later keys only act
                // within one source type.
                return xType < yType ? -1 : 1;
            }

            // Position only decides when both items are avatar equipment.
            if (x is AvatarEquip && y is AvatarEquip)
            {
                var xAvatar = x as AvatarEquip;
                var yAvatar = y as AvatarEquip;
                
                var xAvatarPos = AvatarGroupData.GetAvatarPosType(xAvatar.ItemID);
                var yAvatarPos = AvatarGroupData.GetAvatarPosType(yAvatar.ItemID);

                if (xAvatarPos != yAvatarPos)
                {
                    // A higher position type sorts first: positions 5 and 2 return -1 when x is at
                    // 5.
                    return xAvatarPos < yAvatarPos ? 1 : -1;
                }
            }

            // Next come quality ascending (quality 1 before quality 3), then ItemID ascending.
            int xQuality = x.GetItemQuality();
            int yQuality = y.GetItemQuality();

            if (xQuality != yQuality)
            {
                return xQuality < yQuality ? -1 : 1;
            }

            if (x.ItemID != y.ItemID)
            {
                return x.ItemID < y.ItemID ? -1 : 1;
            }

            // Among stackable items with the same ID, smaller stacks come first.
            if (x is IStackable && y is IStackable)
            {
                int xNum =(x as IStackable).StackNum;
                int yNum =(y as IStackable).StackNum;

                if (xNum != yNum)
                {
                    return xNum < yNum ? -1 : 1;
                }
            }

            // The final tie-break puts higher enhance levels first, unlike CompareEnhanceLevel,
            // which orders ascending.
            if (x is Equip && y is Equip)
            {
                var xEquip = x as Equip;
                var yEquip = y as Equip;

                if (xEquip.EnhanceLevel != yEquip.EnhanceLevel)
                {
                    return (xEquip.EnhanceLevel > yEquip.EnhanceLevel) ? -1 : 1;
                }
            }

            return 0;
        }

		/// <summary>
		/// 取得導服頁面的排序規則
		/// </summary>
        private static int GetAvatarPageSortedList(ItemBase x, ItemBase y)
        {
            AvatarEquip xAvatar = x as AvatarEquip;
            AvatarEquip yAvatar = y as AvatarEquip;

            // All four comparisons are computed up front and chained below, so every key is
            // evaluated even when position alone decides.
            int equipPosCompared = CompareEquipPos(AvatarGroupData.GetAvatarPosType(xAvatar.ItemID), AvatarGroupData.GetAvatarPosType(yAvatar.ItemID));

            int qualityCompared = CompareQuality(xAvatar.GetItemQuality(), yAvatar.GetItemQuality());

            int itemIDCompared = CompareItemID(x.ItemID, y.ItemID);

            // Ties on position, quality and ID fall to acquisition time, newest first.
            int getTimeCompared = CompareGetTime(x, y);

            //道具排序規則 ： 部位 => 等級 => itemID排序 => 獲得時間
            return equipPosCompared != 0 ? equipPosCompared :
                qualityCompared != 0 ? qualityCompared :
                    itemIDCompared != 0 ? itemIDCompared :
                            getTimeCompared;
        }
		
		/// <summary>
		/// 取得工匠頁面的排序規則
		/// </summary>
        private static int GetManufacturePageSortedList(ItemBase x, ItemBase y)
        {
            // Both items are read as Equip for quality and enhance level, while the position
            // lookup uses only ItemID.
            Equip xEquip = x as Equip;
            Equip yEquip = y as Equip;
            
            // Position comes from the EquipData table entry for each item's ItemID, not from the
            // item object.
            int equipPosCompared = CompareEquipPos(BaseData<int, EquipData>.Data[x.ItemID].EquipPosType, BaseData<int, EquipData>.Data[y.ItemID].EquipPosType);

            int qualityCompared = CompareQuality(xEquip.GetItemQuality(), yEquip.GetItemQuality());

            int itemIDCompared = CompareItemID(x.ItemID, y.ItemID);

            // Enhance level here is ascending: levels 3 and 7 give -1, so the lower level sorts
            // first.
            int enhanceLevelCompared = CompareEnhanceLevel(xEquip.EnhanceLevel, yEquip.EnhanceLevel);

            int getTimeCompared = CompareGetTime(x, y);

            //道具排序規則 ： 部位 => 等級 => itemID排序 => 等級 => 獲得時間
            return equipPosCompared != 0 ? equipPosCompared :
                qualityCompared != 0 ? qualityCompared :
                    itemIDCompared != 0 ? itemIDCompared :
                        enhanceLevelCompared != 0 ? enhanceLevelCompared :
                            getTimeCompared;
        }

        /// <summary>
        /// Returns -1 when only x is equipped, 1 when only y is, and 0 when both share the same
        /// state.
        /// </summary>
        private static int CompareEquipping(bool isEquippingX, bool isEquippingY)
        {
            if (isEquippingX != isEquippingY)
            {
                return isEquippingX ? -1 : 1;
            }
            return 0;
        }

        /// <summary>
        /// This and the next three comparers all order ascending, returning -1, 0 or 1 from a plain
        /// comparison.
        /// </summary>
        private static int CompareEquipPos(int posX, int posY)
        {
            if (posX != posY)
            {
                return posX < posY ? -1 : 1;
            }
            return 0;
        }

        private static int CompareQuality(int qualityX, int qualityY)
        {
            if (qualityX != qualityY)
            {
                return qualityX < qualityY ? -1 : 1;
            }
            return 0;
        }

        private static int CompareItemID(int xitemID, int yitemID)
        {
            if (xitemID != yitemID)
            {
                return xitemID < yitemID ? -1 : 1;
            }
            return 0;
        }

        private static int CompareEnhanceLevel(int xlevel, int ylevel)
        {
            if (xlevel != ylevel)
            {
                return xlevel < ylevel ? -1 : 1;
            }
            return 0;
        }

        /// <summary>
        /// Decodes both acquisition times with DateTime.FromBinary; an earlier x returns 1, so the
        /// newest item sorts first.
        /// </summary>
        private static int CompareGetTime(ItemBase x, ItemBase y)
        {
            DateTime xItmeGetTime = DateTime.FromBinary(x.ItemGetTime);
            DateTime yItmeGetTime = DateTime.FromBinary(y.ItemGetTime);

            if (xItmeGetTime < yItmeGetTime)
            {
                return 1;
            }
            else if (xItmeGetTime == yItmeGetTime)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        //=================================================================//
        //=================================================================//

        private static int GetTimeNearList(ItemBase x, ItemBase y)
        {
            // Uses the same newest-first rule as CompareGetTime, for the TimeNear filter on both
            // paths.
            DateTime xItmeGetTime = DateTime.FromBinary(x.ItemGetTime);
            DateTime yItmeGetTime = DateTime.FromBinary(y.ItemGetTime);

            if (xItmeGetTime < yItmeGetTime)
            {
                return 1;
            }
            else if (xItmeGetTime == yItmeGetTime)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// Oldest first: an earlier x returns -1.
        /// </summary>
        private static int GetTimeFarList(ItemBase x, ItemBase y)
        {
            DateTime xItmeGetTime = DateTime.FromBinary(x.ItemGetTime);
            DateTime yItmeGetTime = DateTime.FromBinary(y.ItemGetTime);

            if (xItmeGetTime < yItmeGetTime)
            {
                return -1;
            }
            else if (xItmeGetTime == yItmeGetTime)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        /// <summary>
        /// Highest quality first; GetItemQuality can be called up to four times per pair.
        /// </summary>
        private static int GetQualityHighList(ItemBase x, ItemBase y)
        {
            if (x.GetItemQuality() < y.GetItemQuality())
            {
                return 1;
            }
            else if (x.GetItemQuality() == y.GetItemQuality())
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
        private static int GetQualityLowList(ItemBase x, ItemBase y)
        {
            if (x.GetItemQuality() < y.GetItemQuality())
            {
                return -1;
            }
            else if (x.GetItemQuality() == y.GetItemQuality())
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        private static int GetNameHighList(ItemBase x, ItemBase y)
        {
            // string.Compare with two strings compares by the current culture and ranks null below
            // any string; this comparer reverses that sign so names run from high to low.
            int result = string.Compare(ItemDataUtility.GetItemName(x.ItemID), ItemDataUtility.GetItemName(y.ItemID));
            if (result < 0)
            {
                return 1;
            }
            else if (result == 0)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
        private static int GetNameLowList(ItemBase x, ItemBase y)
        {
            // Keeps string.Compare's sign, so names run from low to high.
            int result = string.Compare(ItemDataUtility.GetItemName(x.ItemID), ItemDataUtility.GetItemName(y.ItemID));
            if (result < 0)
            {
                return -1;
            }
            else if (result == 0)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        /// <summary>
        /// Higher enhance level first among equipment.
        /// </summary>
        private static int GetLevelHighList(ItemBase x, ItemBase y)
        {
            // Any pair that is not two Equip items counts as equal here, which leaves its
            // placement to the sort.
            if (x is Equip && y is Equip)
            {
                var xEquip = x as Equip;
                var yEquip = y as Equip;
                if (xEquip.EnhanceLevel != yEquip.EnhanceLevel)
                {
                    return (xEquip.EnhanceLevel > yEquip.EnhanceLevel) ? -1 : 1;
                }
            }
            return 0;
        }
        private static int GetLevelLowList(ItemBase x, ItemBase y)
        {
            if (x is Equip && y is Equip)
            {
                var xEquip = x as Equip;
                var yEquip = y as Equip;
                if (xEquip.EnhanceLevel != yEquip.EnhanceLevel)
                {
                    // Reversed from GetLevelHighList, so the lower enhance level sorts first.
                    return (xEquip.EnhanceLevel > yEquip.EnhanceLevel) ? 1 : -1;
                }
            }

            return 0;
        }

        //=================================================================//
        //=================================================================//

        private static List<ItemBase> GetTimeNearList(List<ItemBase> cellList)
        {
            // Each wrapper sorts the given list in place with its matching pairwise comparer and
            // returns that same list instance.
            cellList.Sort((ItemBase x, ItemBase y) =>
            {
                return GetTimeNearList(x, y);
            });

            return cellList;
        }

        private static List<ItemBase> GetTimeFarList(List<ItemBase> cellList)
        {
            cellList.Sort((ItemBase x, ItemBase y) =>
            {
                return GetTimeFarList(x, y);
            });

            return cellList;
        }

        private static List<ItemBase> GetQualityHighList(List<ItemBase> cellList)
        {
            cellList.Sort((ItemBase x, ItemBase y) =>
            {
                return GetQualityHighList(x, y);
            });
            return cellList;
        }

        private static List<ItemBase> GetQualityLowList(List<ItemBase> cellList)
        {
            cellList.Sort((ItemBase x, ItemBase y) =>
            {
                return GetQualityLowList(x, y);
            });

            return cellList;
        }

        private static List<ItemBase> GetNameHighList(List<ItemBase> cellList)
        {
            cellList.Sort((ItemBase x, ItemBase y) =>
            {
                return GetNameHighList(x, y);
            });
            return cellList;
        }

        private static List<ItemBase> GetNameLowList(List<ItemBase> cellList)
        {
            cellList.Sort((ItemBase x, ItemBase y) =>
            {
                return GetNameLowList(x, y);
            });

            return cellList;
        }

        private static List<ItemBase> GetLevelHighList(List<ItemBase> cellList)
        {
            cellList.Sort((ItemBase x, ItemBase y) =>
            {
                return GetLevelHighList(x, y);
            });

            return cellList;
        }

        private static List<ItemBase> GetLevelLowList(List<ItemBase> cellList)
        {
            cellList.Sort((ItemBase x, ItemBase y) =>
            {
                return GetLevelLowList(x, y);
            });

            return cellList;
        }

    }
}
