using System;

namespace Zenlebex.Framework.SyncEntityFramework
{
    /// <summary>
    /// 用來標記靜態or動態的方法是屬於哪個型別的屬性比較.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PropComparerAttribute : Attribute
    {
        public Type Type;
    }

    /// <summary>
    /// Comparers in this class are found through PropComparerAttribute by the field type they
    /// handle.
    /// </summary>
    public static class SyncPropComparerCollection
    {
        /// <summary>
        /// 判斷浮點數值是否在 Delta 內.
        /// </summary>
        /// <param name="value1">數值1</param>
        /// <param name="value2">數值2</param>
        /// <param name="delta">可容許的差值(一定要是浮點數)</param>
        /// <returns>若 value1-value2 的絕對值 <= delta 傳回真, 反之為假</returns>
        [PropComparer(Type = typeof(float))]
        public static bool FloatAlmostEquals(object value1, object value2, object delta)
        {
            // A missing or non-float delta counts as not equal, so the value is always treated as
            // changed; value1 and value2 must be floats.
            if (((null == delta) || !(delta is float))) return false;

            return Math.Abs((float)value1 - (float)value2) <= (float)delta;
        }
    }
}
