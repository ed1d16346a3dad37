namespace OBDATEC
{
    /// <summary>
    /// Implicit values 0 to 5 in declaration order, so reordering changes each member's number.
    /// </summary>
    public enum ActorDepthType
    {
        SencedActor,
        Character,
        /// <summary>
        /// 说话人
        /// </summary>
        Talker,
        /// <summary>
        /// 对话框
        /// </summary>
        Dialogue,
        /// <summary>
        /// 背景
        /// </summary>
        Background,
        /// <summary>
        /// 遮罩层
        /// </summary>
        Foreground
    }
}
