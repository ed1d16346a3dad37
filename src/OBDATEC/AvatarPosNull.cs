/*
 * Handler whose equip and unequip coroutines only log an error and end at once, without touching
 * the request or loading anything.
 */
using System.Collections;
using UnityEngine;

namespace OBDATEC
{
    public class AvatarPosNull:AvatarPosBase
    {

        public override IEnumerator EquipOn(AvatarPosDataInitParam initParam)
        {
            Debug.LogError("[AvatarPosNull.EquipOn] Use AvatarPosNull EquipOn");
            yield break;
        }

        public override IEnumerator EquipOff(AvatarPosDataInitParam initParam)
        {
            Debug.LogError("[AvatarPosNull.EquipOff] Use AvatarPosNull EquipOff");
            yield break;
        }
    }
}
