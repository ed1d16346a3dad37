namespace OBDATEC
{
    /// <summary>
    /// Set, Easy and Osusume are single bits; All is 0xF, adding 0x8, which no member uses.
    /// </summary>
    public enum ItemFilter
    {
        All = 0xF,

        /// <summary>
        /// オススメデータ
        /// </summary>
        Osusume = 0x4,

        /// <summary>
        /// 簡易データ
        /// </summary>
        Easy = 0x2,

        /// <summary>
        /// セットデータ
        /// </summary>
        Set = 0x1,
    }
}
