using UnityEngine;
using System.Collections;

namespace OBDATEC
{
    /// <summary>
    /// Marker type: receivers check the concrete subclass to decide how to update.
    /// </summary>
    public class BaseItemInfoData
    {
    }
    /// <summary>
    /// 角色裝備UI資料型態
    /// </summary>
    public class AvatarInfoData : BaseItemInfoData
    {
        /// <summary>
        /// AvatarItemInfoNew compares this with (int)EquipOperation.On and treats any other
        /// value as equip off.
        /// </summary>
        public int EquipOperation;
        public bool IsEquipping;
        public AvatarInfoData(bool isEquipping, int equipOperation)
        {
            IsEquipping = isEquipping;
            EquipOperation = equipOperation;
        }
    }
    /// <summary>
    /// 寶物UI資料型態
    /// </summary>
    public class AccessoryInfoData : BaseItemInfoData
    {
        public bool IsUpdateDropBtn = false;
        public bool IsEquipping;
        public AccessoryInfoData() { }
        public AccessoryInfoData(bool isEqiupping)
        {
            IsEquipping = isEqiupping;
        }
    }
    /// <summary>
    /// 補充包(Stack)UI資料型態
    /// 用在使用、丟棄的Button
    /// </summary>
    public class StackableInfoData : BaseItemInfoData
    {
        public int ItemID;
        public int ItemNum;
        public int DropNum; // 取消、數量變動、銷毀數量 (先不考慮銷毀數量由系統決定)
        public StackableInfoData(int itemID, int itemNum, int dropNum)
        {
            ItemID = itemID;
            ItemNum = itemNum;
            DropNum = dropNum;
        }
    }
}
