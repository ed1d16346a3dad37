using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    /// <summary>
    /// Tracks which backpack slot fills each avatar (costume) position, as EquipMediator does for
    /// equips: -1 is an empty position. A jumpsuit fills the upper and the lower body at once.
    /// </summary>
    public class AvatarMediator : BasePlayerInfoMediator<AvatarMediator>
    {
        private EquipOperation _curOperation;
        //AvatarEquipInfo[AvatarPosType] = 背包格子
        private Dictionary<int, int> _avatarEquipInfo;

        /// <summary>
        /// (avatar position, last operation sent, the backpack slots worn before at the position and
        /// at its paired position).
        /// </summary>
        public System.Action<int, int, int[]> OnAvatarEquipSlotUpdateCallback = (posType, operation, itemPrevPosArray) => { };

        public Dictionary<int, int> AvatarEquipInfo { get { return _avatarEquipInfo; } }

        public override void Init()
        {
            OnAvatarEquipSlotUpdateCallback = (posType, operation, itemPrevPosArray) => { };
            _avatarEquipInfo = new Dictionary<int, int>();
            for (int pos = 0; pos < (int)AvatarPosType.Count; pos++)
            {
                _avatarEquipInfo.Add(pos, -1);
            }
        }

        /// <summary>
        /// The item worn at the avatar position, or -1.
        /// </summary>
        public int GetCurrentItemID(int posType)
        {
            int itemPos;
            if (_avatarEquipInfo == null || !_avatarEquipInfo.TryGetValue(posType, out itemPos) || itemPos == -1)
            {
                return -1;
            }
            return BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemID(ContainerMediator.BackPack, itemPos);
        }

        /// <summary>
        /// The server's answer (AvatarSlotUpdate): the position by its key ("Hair", …) and the
        /// backpack slot now worn there (-1 none).
        /// </summary>
        public void ReceiveAvatarSlotUpdate(string equipPos, int itemPos)
        {
            int posType;
            if (!AvatarDataType.MapKeyToPosType.TryGetValue(equipPos, out posType))
            {
                CommonLogger.Error("[AvatarMediator.ReceiveAvatarSlotUpdate] unknown avatar position [" + equipPos + "]");
                return;
            }
            int pairType = posType == (int)AvatarPosType.BodyUpper ? (int)AvatarPosType.BodyLower
                : posType == (int)AvatarPosType.BodyLower ? (int)AvatarPosType.BodyUpper : posType;
            int[] prev = new int[] { _avatarEquipInfo[posType], _avatarEquipInfo[pairType] };

            AvatarEquip oldEquip = GetAvatarInPos(posType);
            if (oldEquip != null)
            {
                oldEquip.AvatarEquipingPos.Remove(equipPos);
            }
            _avatarEquipInfo[posType] = itemPos;
            AvatarEquip newEquip = GetAvatarInPos(posType);
            if (newEquip != null)
            {
                newEquip.AvatarEquipingPos.Add(equipPos);
            }
            OnAvatarEquipSlotUpdateCallback(posType, (int)_curOperation, prev);
        }

        public void SendEquipOperation(EquipOperation op, AvatarEquip equip)
        {
            if (_ownerInfo == null)
            {
                CommonLogger.Error("[AvatarMediator.SendEquipOperation] Owner is null");
                return;
            }
            int posType = AvatarGroupData.GetAvatarPosType(equip.ItemID);
            if (!AvatarDataType.PosTypeToMapKey.ContainsKey(posType))
            {
                CommonLogger.Error("[AvatarMediator.SendEquipOperation] item [" + equip.ItemID + "] is no avatar");
                return;
            }
            _curOperation = op;
            _ownerInfo.SendRPCAvatarEquipOperation((int)op, AvatarDataType.PosTypeToMapKey[posType], equip.Container.ContainerPos);
        }

        private AvatarEquip GetAvatarInPos(int posType)
        {
            int itemPos = _avatarEquipInfo[posType];
            return itemPos == -1 ? null : BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem(ContainerMediator.BackPack, itemPos) as AvatarEquip;
        }
    }
}
