/*
 * Rotation modes; AroundPoint is 0, so it is the default.
 */
namespace OBDATEC
{
    public enum RotateType
    {
        /// <summary>
        /// 类似地轴的中心点围绕旋转
        /// </summary>
        AroundPoint,
        Common
    }
}
