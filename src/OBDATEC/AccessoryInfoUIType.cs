namespace OBDATEC
{
    /// <summary>
    /// Picks the accessory detail view; Detail is 0 and the default, Ability is 1.
    /// </summary>
    public enum AccessoryInfoUIType
    {
        /// <summary>
        /// 装備情報の詳細UI
        /// </summary>
        Detail,
        /// <summary>
        /// 装備情報の詳細UI能力
        /// </summary>
        Ability,
    }
}
