namespace OBDATEC
{
    /// <summary>
    /// Opening is 0 and Closing is 3; the two page moves sit between.
    /// </summary>
    public enum MenuState
    {
        /// <summary>
        /// UIMenu開く
        /// </summary>
        Opening,

        /// <summary>
        /// 次へ移行
        /// </summary>
        NextPage,

        /// <summary>
        /// 前に移行
        /// </summary>
        PrePage,

        /// <summary>
        /// UIMenu閉じる
        /// </summary>
        Closing,

        /// <summary>
        /// 動作なし
        /// </summary>
        None
    }
}
