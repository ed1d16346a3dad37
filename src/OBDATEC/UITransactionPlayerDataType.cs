namespace OBDATEC
{
    /// <summary>
    /// Self is 0 and the default; Trader is 1.
    /// </summary>
    public enum UITransactionPlayerDataType
    {
        /// <summary>
        /// 自身
        /// </summary>
        Self,

        /// <summary>
        /// 交易方
        /// </summary>
        Trader
    }
}
