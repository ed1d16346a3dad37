/*
 * Reports whether the backpack holds an equipment item with the argument's ID and an enhance level
 * above zero. It scans every backpack item and stops at the first match. It returns false when no
 * item matches, including when the backpack holds no equipment.
 */
using System.Collections;
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    /// <summary>
    /// 升级TUTORIAL检查
    /// </summary>
    public class UITutorialUpgradeChecker : IUITutorialChecker
    {
        public bool Check(object arg)
        {
            BackpackContainer backpackContainer = BasePlayerInfoMediator<ContainerMediator>.Instance.GetContainer<BackpackContainer>("BackPack");
            ArrayList alItem = backpackContainer.GetItemList(ItemFilterType.All);

            // The argument must be a numeric string, or the parse throws.
            int stoneItemId = int.Parse((string)arg);

            // 装备
            for (int ii = 0; ii < alItem.Count; ii++)
            {
                // Entries that are not equipment fail the as-cast and are skipped.
                Equip equip = alItem[ii] as Equip;
                if (equip == null)
                {
                    continue;
                }

                // A matching item at enhance level 0 does not count.
                if (equip.ItemID == stoneItemId && equip.EnhanceLevel > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
