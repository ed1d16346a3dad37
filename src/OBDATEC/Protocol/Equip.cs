using System.Collections.Generic;

namespace OBDATEC.Protocol
{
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
}
