/*
 * None is -1, so the default value 0 is Start.
 */
namespace OBDATEC
{
    /// <summary>
    /// 表示：切换页动画的类型
    /// </summary>
    public enum TweenAnimationType
    {
        None = -1,
        Start,
        Remove
    }
}
