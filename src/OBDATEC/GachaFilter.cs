namespace OBDATEC
{
    /// <summary>
    /// Each member but All is one bit from 0x01 to 0x40, tested with (filter &amp; bit) != 0; All
    /// is 0xFF and also sets 0x80, which no member uses.
    /// </summary>
    public enum GachaFilter
    {
        /// <summary>
        /// 全部ガチャ
        /// </summary>
        All = 0xFF,

        /// <summary>
        /// チャンスの詰まった期間限定ガチャ
        /// </summary>
        Special = 0x40,

        /// <summary>
        /// 無料★
        /// </summary>
        Free = 0x20,

        /// <summary>
        /// アバターガチャ
        /// </summary>
        Avatar = 0x10,

        /// <summary>
        /// アイテムガチャ
        /// </summary>
        Itme = 0x08,

        /// <summary>
        /// おすすめ
        /// </summary>
        Osusume = 0x04,

        /// <summary>
        /// CP交換本
        /// </summary>
        CPGacha = 0x02,

        /// <summary>
        /// 金属装備
        /// </summary>
        Metal = 0x01,
    }
}
