namespace OBDATEC
{
    /// <summary>
    /// UseSelfAction is 0 and the default; UseDelegate is 1.
    /// </summary>
    public enum PressExecuteType
    {
        /// <summary>
        /// 开始自身的执行
        /// </summary>
        UseSelfAction,

        /// <summary>
        /// 执行代理
        /// </summary>
        UseDelegate
    }
}
