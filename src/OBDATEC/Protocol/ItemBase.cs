using OBDATEC.Common;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// An item the player owns, as the server sends it (see ItemCodec). The container it lies in
    /// sets Container when the item is put there.
    /// </summary>
    public abstract class ItemBase
    {
        /// <summary>
        /// Where an item lies: the container's name and the slot in it.
        /// </summary>
        public class ItemPlace
        {
            public string ContainerName;
            public int ContainerPos = -1;
        }

        public int ItemID;

        /// <summary>
        /// When the item was got, in DateTime.ToBinary form.
        /// </summary>
        public long ItemGetTime;

        public ItemPlace Container = new ItemPlace();

        protected internal bool _bind;

        public abstract ItemType SrcType { get; }

        public bool IsBind()
        {
            return _bind;
        }

        /// <summary>
        /// The stack size of a stackable item, else 1.
        /// </summary>
        public int GetItemNum()
        {
            IStackable stackable = this as IStackable;
            return stackable == null ? 1 : stackable.StackNum;
        }

        /// <summary>
        /// The quality in the item's table (1 when the table has no row for it).
        /// </summary>
        public int GetItemQuality()
        {
            switch (SrcType)
            {
                case ItemType.Equip:
                    return EquipData.Data.ContainsKey(ItemID) ? EquipData.Data[ItemID].Quality : 1;
                case ItemType.UsableItem:
                    return UsableItemData.Data.ContainsKey(ItemID) ? UsableItemData.Data[ItemID].Quality : 1;
                case ItemType.UnUsableItem:
                    return UnUsableItemData.Data.ContainsKey(ItemID) ? UnUsableItemData.Data[ItemID].Quality : 1;
                default:
                    return AvatarGroupData.Data.ContainsKey(ItemID) ? AvatarGroupData.Data[ItemID].Quality : 1;
            }
        }
    }
}
