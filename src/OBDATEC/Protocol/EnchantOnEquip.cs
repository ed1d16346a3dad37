namespace OBDATEC.Protocol
{
    /// <summary>
    /// One enchant on an equip: the enchant's ID and its level (from 1).
    /// </summary>
    public class EnchantOnEquip
    {
        public int EnchantID;
        public int EnchantLV;
    }
}
