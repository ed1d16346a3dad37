namespace OBDATEC
{
    /// <summary>
    /// Awake is 0 and Animation is 1; AwakeWeaponDataType orders the same pair the other way.
    /// </summary>
    public enum AssetType
    {
        /// <summary>
        /// 武器覚醒
        /// </summary>
        Awake,
        /// <summary>
        /// 攻撃方式（特殊モーション）
        /// </summary>
        Animation
    }
}
