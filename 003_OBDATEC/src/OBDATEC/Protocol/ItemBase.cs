using System.Collections.Generic;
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

    /// <summary>
    /// A piece of equipment (an accessory), worn in the equip positions named in EquipingPos.
    /// </summary>
    public class Equip : ItemBase, IEquipable
    {
        public int EnhanceLevel;
        public int EnhanceExp;
        public int ReforgeNum;

        /// <summary>
        /// The EquipPosType names of the positions the equip is worn in.
        /// </summary>
        public List<string> EquipingPos = new List<string>();

        public List<EnchantOnEquip> EnchantOnEquipData = new List<EnchantOnEquip>();

        /// <summary>
        /// The enchant the equip came with, or null.
        /// </summary>
        public EnchantOnEquip OriginalEnchant;

        public override ItemType SrcType { get { return ItemType.Equip; } }

        public bool IsEquiping()
        {
            return EquipingPos.Count > 0;
        }
    }

    /// <summary>
    /// A usable item (potion, ticket ...), held in stacks.
    /// </summary>
    public class Item : ItemBase, IStackable
    {
        public int StackNum { get; set; }

        public override ItemType SrcType { get { return ItemType.UsableItem; } }
    }

    /// <summary>
    /// A material (not usable), held in stacks.
    /// </summary>
    public class UnUsableltem : ItemBase, IStackable
    {
        public int StackNum { get; set; }

        public override ItemType SrcType { get { return ItemType.UnUsableItem; } }
    }

    /// <summary>
    /// A costume piece, worn in the avatar positions named in AvatarEquipingPos.
    /// </summary>
    public class AvatarEquip : ItemBase, IEquipable
    {
        public List<string> AvatarEquipingPos = new List<string>();

        public override ItemType SrcType { get { return ItemType.Avatar; } }

        public bool IsEquiping()
        {
            return AvatarEquipingPos.Count > 0;
        }
    }

    /// <summary>
    /// One enchant on an equip: the enchant's ID and its level (from 1).
    /// </summary>
    public class EnchantOnEquip
    {
        public int EnchantID;
        public int EnchantLV;
    }
}
