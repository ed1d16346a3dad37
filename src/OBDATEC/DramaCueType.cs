namespace OBDATEC
{
    /// <summary>
    /// Test is explicitly 70300000; default(DramaCueType) is 0, which no member names.
    /// </summary>
    public enum DramaCueType
    {

        /// <summary>
        /// 测试用的参数
        /// </summary>
        Test = 70300000,
    }
}
