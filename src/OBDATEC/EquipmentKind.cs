namespace OBDATEC
{
    /// <summary>
    /// The kinds of equipment the filter bars show an icon for.
    /// </summary>
    public enum EquipmentKind
    {
        WEAPON = 1,
        UPPERBODY,
        UNDERBODY,
        FOOT,
        ACCESSORY,
    }
}
