namespace OBDATEC
{
    /// <summary>
    /// Animation is 0 and AwakeInfo is 1, the reverse of AssetType's order.
    /// </summary>
    public enum AwakeWeaponDataType
    {
        /// <summary>
        /// 特殊モーション
        /// </summary>
        Animation,
        /// <summary>
        /// 武器覚醒
        /// </summary>
        AwakeInfo
    }
}
