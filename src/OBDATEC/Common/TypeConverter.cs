using System;

namespace OBDATEC.Common
{
    public static class TypeConverter
    {
        /// <summary>
        /// A number read back from JSON as a long, whether it decoded as int, long or double.
        /// </summary>
        public static long GetJsonLong(object value)
        {
            return Convert.ToInt64(value);
        }
    }
}
