namespace OBDATEC
{
    /// <summary>
    /// An equip's quality as the equip table's Quality column numbers it, lowest first; the
    /// constant Recast_Money holds the recast price of each in Value01 to Value05.
    /// </summary>
    public enum ItemQualityType
    {
        Common = 1,
        CraftCommon = 2,
        Uncommon = 3,
        UncommonA = 4,
        Rare = 5,
    }
}
