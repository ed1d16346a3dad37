namespace OBDATEC
{
    /// <summary>
    /// Bundle is 0 and therefore the default; Group is 1.
    /// </summary>
    public enum InvokeType
    {
        /// <summary>
        /// バンドル対応
        /// </summary>
        Bundle,

        /// <summary>
        /// グループ対応
        /// </summary>
        Group,

        /// <summary>
        /// Placed in the scene with its inspector values, not loaded.
        /// </summary>
        Static
    }
}
