namespace OBDATEC
{
    /// <summary>
    /// 表示：进入方向
    /// </summary>
    public enum TweenAnimationEnterDirection
    {
        // 进入方向：from left to right
        Left,

        // 进入方向：from right to left
        Right
    }
}
