namespace OBDATEC
{
    /// <summary>
    /// チュートリアルが特定のUIの場合、チェックUIです。
    /// </summary>
    public interface IUITutorialChecker
    {
        /// <summary>
        /// チュートリアルが特定のUIの場合はtrue、それ以外はfalse
        /// </summary>
        bool Check(object arg);
    }
}
