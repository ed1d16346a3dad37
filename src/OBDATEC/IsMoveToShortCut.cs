namespace OBDATEC
{
    /// <summary>
    /// Yes is 1 and No is 2; zero, the default, is neither.
    /// </summary>
    public enum IsMoveToShortCut
    {
        /// <summary>
        /// ショートカットへ移動可能
        /// </summary>
        Yes = 0x01,

        /// <summary>
        /// ショートカットへ移動不可
        /// </summary>
        No = 0x02,
    }
}
