namespace OBDATEC
{
    /// <summary>
    /// Shared names differ from ActorDepthType: Character is 0 here but 1 there.
    /// </summary>
    public enum DramaActorType
    {
        /// <summary>
        /// 角色
        /// </summary>
        Character,

        /// <summary>
        /// 对话
        /// </summary>
        Dialogue,

        /// <summary>
        /// 背景
        /// </summary>
        Background,

        /// <summary>
        /// 前置
        /// </summary>
        Foreground
    }
}
