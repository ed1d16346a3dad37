namespace OBDATEC
{
    /// <summary>
    /// 剧情提示的显示方向
    /// </summary>
    public enum DramaCueDirection
    {
        /// <summary>
        /// 右
        /// </summary>
        Right,

        /// <summary>
        /// 底
        /// </summary>
        Bottom
    }
}
