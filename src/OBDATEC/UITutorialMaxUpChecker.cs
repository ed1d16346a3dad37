/*
 * Reports whether the backpack holds an equipment item whose ID matches the argument and which has
 * been reforged at least once. It scans every backpack item and returns true at the first match,
 * and false if none matches.
 */
using System.Collections;
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    /// <summary>
    /// 太阳TUTORIAL检查
    /// </summary>
    public class UITutorialMaxUpChecker : IUITutorialChecker
    {
        public bool Check(object arg)
        {
            BackpackContainer backpackContainer = BasePlayerInfoMediator<ContainerMediator>.Instance.GetContainer<BackpackContainer>("BackPack");
            // Every item type is fetched, so the loop below keeps only equipment.
            ArrayList alItem = backpackContainer.GetItemList(ItemFilterType.All);

            // The argument must be a string holding an integer, or this throws.
            int stoneItemId = int.Parse((string)arg);

            // 装备
            for (int ii = 0; ii < alItem.Count; ii++)
            {
                // Entries that are not equipment give null from the as-cast and are skipped.
                Equip equip = alItem[ii] as Equip;
                if (equip == null)
                {
                    continue;
                }

                if (equip.ItemID == stoneItemId && equip.ReforgeNum > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
