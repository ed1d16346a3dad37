namespace OBDATEC
{
    /// <summary>
    /// マークのタイプ
    /// </summary>
    public enum MarkType
    {
        /// <summary>
        /// チュートリアルミッション指定マーク
        /// </summary>
        TutorialMark,

        /// <summary>
        /// Order fixes values: TutorialMark is 0, this is 1, InteractiveIcon 2, PhantomTargetIcon
        /// 3.
        /// </summary>
        ExclamationIcon,

        /// <summary>
        /// チュートリアルクエストNPCの交流可能マーク
        /// </summary>
        InteractiveIcon,

        /// <summary>
        /// マップ人型ターゲットマーク
        /// </summary>
        PhantomTargetIcon,
    }
}
