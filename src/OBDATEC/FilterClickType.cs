namespace OBDATEC
{
    /// <summary>
    /// フィルターの種類
    /// </summary>
    public enum FilterClickType
    {
        /// <summary>
        /// 单选
        /// </summary>
        Single,

        /// <summary>
        /// 多选
        /// </summary>
        Mutil
    }
}
