/*
 * Decides the evolution tutorial check for one item. It looks up manufacture group 1 for that item
 * and reads only its first recipe. It returns true as soon as the player holds fewer of any
 * material than that recipe needs, and false otherwise.
 */
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    /// <summary>
    /// 进化TUTORIAL检查
    /// </summary>
    public class UITutorialEvolutionChecker : IUITutorialChecker
    {

        public bool Check(object arg)
        {
            // The argument must be a string holding an integer; any other type or non-numeric text
            // throws.
            int itemId = int.Parse((string)arg);

            ManufactureData.ManafacutreGroup group = ManufactureData.GetGroupInstance(1, itemId);

            if (group == null)
            {
                // With no group or no recipes there is nothing to compare, so the check is false.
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
                    // Example: need 5, have 3, so the result is true.
                    return true;
                }
            }
            return false;
        }
    }
}
