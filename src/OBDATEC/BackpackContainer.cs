using System.Collections;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    /// <summary>
    /// The player's backpack: the base container with the lists the item pages show, in slot
    /// order.
    /// </summary>
    public class BackpackContainer : BaseContainer
    {
        /// <summary>
        /// The items of one filter: All; Usable (usable items); Material; Decoration (equips);
        /// Avatar. Any other filter gives an empty list.
        /// </summary>
        public ArrayList GetItemList(ItemFilterType filterType)
        {
            ArrayList list = new ArrayList();
            foreach (ItemBase item in _items.Values)
            {
                if (IsInFilter(item, filterType))
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// The equips that go in the position (all equips for AllEquip).
        /// </summary>
        public ArrayList GetEquipList(EquipPosType posType)
        {
            ArrayList list = new ArrayList();
            foreach (ItemBase item in _items.Values)
            {
                if (item is Equip && (posType == EquipPosType.AllEquip || EquipData.Data[item.ItemID].EquipPosType == (int)posType))
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// The avatar items that go in the avatar position (main or sub-avatar).
        /// </summary>
        public ArrayList GetAvatarList(AvatarPosType posType)
        {
            ArrayList list = new ArrayList();
            foreach (ItemBase item in _items.Values)
            {
                if (item is AvatarEquip && AvatarGroupData.GetAvatarPosType(item.ItemID) == (int)posType)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        private static bool IsInFilter(ItemBase item, ItemFilterType filterType)
        {
            switch (filterType)
            {
                case ItemFilterType.All:
                    return true;
                case ItemFilterType.Usable:
                    return item.SrcType == ItemType.UsableItem;
                case ItemFilterType.Material:
                    return item.SrcType == ItemType.UnUsableItem;
                case ItemFilterType.Decoration:
                    return item.SrcType == ItemType.Equip;
                case ItemFilterType.Avatar:
                    return item.SrcType == ItemType.Avatar;
                default:
                    return false;
            }
        }
    }
}
