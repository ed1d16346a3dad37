using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Protocol.EntityBase;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The player's item calls: drop, decompose, equip and use, and the item hotbar slots.
    /// </summary>
    public partial class PlayerInfo
    {
        /// <summary>
        /// The item ID in each item hotbar slot (PotionType as the slot), -1 when empty.
        /// </summary>
        public Dictionary<int, int> ItemSlotInfo = new Dictionary<int, int> { { 0, -1 }, { 1, -1 } };

        /// <summary>
        /// The backpack slot of the item in each item hotbar slot, -1 when empty.
        /// </summary>
        public Dictionary<int, int> ItemSlotPosInfo = new Dictionary<int, int> { { 0, -1 }, { 1, -1 } };

        /// <summary>
        /// Drops dropNum of the stack in the slot (0 drops it all).
        /// </summary>
        public void SendRPCDropItem(string containerName, int containerPos, int dropNum)
        {
            SendRPC((byte)PlayerInfoRPC.DropItem, containerName, containerPos, dropNum);
        }

        public void SendRPCDecomposeAvatar(string containerName, int containerPos)
        {
            SendRPC((byte)PlayerInfoRPC.DecomposeAvatar, containerName, containerPos);
        }

        /// <summary>
        /// Puts on (EquipOperation.On) or takes off the equip in the backpack slot, at the equip
        /// position (EquipData.EquipPos).
        /// </summary>
        public void SendRPCEquipOperation(int operation, int equipPos, int itemPos)
        {
            SendRPC((byte)PlayerInfoRPC.EquipOperation, operation, equipPos, itemPos);
        }

        public void SendRPCUseItem(int slot, int itemID, Vector3 faceTo, string jsonData, bool isSkill)
        {
            SendRPC((byte)PlayerInfoRPC.UseItem, slot, itemID, faceTo, jsonData ?? string.Empty, isSkill);
        }
    }
}
