/*
 * Decides the make tutorial check for one item. It uses manufacture group 0 and only its first
 * recipe. It returns true once any material in the player's containers falls short of the recipe's
 * count, and false otherwise.
 */
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    /// <summary>
    /// 制造tutorial检查
    /// </summary>
    public class UITutorialMakeChecker : IUITutorialChecker
    {

        public bool Check(object arg)
        {
            // The argument must be a numeric string; anything else throws here.
            int itemId = int.Parse((string)arg);

            ManufactureData.ManafacutreGroup group = ManufactureData.GetGroupInstance(0, itemId);

            if (group == null)
            {
                // A missing group or an empty recipe list makes the check false.
                return false;
            }

            if (group.DataList.Count == 0)
            {
                return false;
            }

            ManufactureData data = group.DataList[0];

            for (int ii = 0; ii < data.MaterialList.Count; ii++)
            {
                int have = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(data.MaterialList[ii].ItemID, ItemFilterType.Material);
                int need = data.MaterialList[ii].ItemNum;
                if (have < need)
                {
                    // Example: need 2, have 0, so the result is true at the first short material.
                    return true;
                }
            }
            return false;
        }
    }
}
