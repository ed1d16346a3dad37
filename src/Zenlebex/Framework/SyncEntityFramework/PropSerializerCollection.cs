/*
 * Converts Guid, DateTime and TimeSpan values and their arrays to simpler boxed forms and back. A
 * Guid becomes a 16-byte array, and a DateTime or TimeSpan becomes its Ticks long, with arrays
 * mapped element by element. Each serializer has a matching deserializer that accepts the shape it
 * produces.
 */
using System;

namespace Zenlebex.Framework.SyncEntityFramework
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PropSerializerAttribute : Attribute
    {
        public Type Type;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PropDeserializerAttribute : Attribute
    {
        public Type Type;
    }

    public static class SyncPropSerializerCollection
    {
        /// <summary>
        /// Unboxes directly, so a null or non-Guid source throws.
        /// </summary>
        public static object GuidSerializer(object source)
        {
            return ((Guid)source).ToByteArray();
        }

        public static object GuidArraySerializer(object source)
        {
            // A null or non-Guid[] source yields null rather than an exception; otherwise the
            // result is a jagged byte[][] with one 16-byte array per index, the shape
            // GuidArrayDeserializer reads.
            var guidArray = source as Guid[];
            if (guidArray == null)
                return null;

            var bytesArray = new byte[guidArray.Length][];
            for (var i = guidArray.Length - 1; i >= 0; i--)
                bytesArray[i] = guidArray[i].ToByteArray();
            return bytesArray;
        }

        public static object DateTimeSerializer(object source)
        {
            // Only Ticks are kept, so DateTimeKind is lost and DateTimeDeserializer returns
            // Unspecified kind.
            return ((DateTime)source).Ticks;
        }

        public static object DateTimeArraySerializer(object source)
        {
            // A null source reaches the null return, but any other non-DateTime[] array throws
            // InvalidCastException.
            var srcArray = (DateTime[])source;
            if (srcArray == null)
                return null;
            var destArray = new long[srcArray.Length];
            var enumerate = 0;
            foreach (var item in srcArray)
                destArray[enumerate++] = item.Ticks;
            return destArray;
        }

        public static object TimeSpanSerializer(object source)
        {
            return ((TimeSpan)source).Ticks;
        }

        public static object TimeSpanArraySerializer(object source)
        {
            var srcArray = (TimeSpan[])source;
            if (srcArray == null)
                return null;
            var destArray = new long[srcArray.Length];
            var enumerate = 0;
            foreach (var item in srcArray)
                destArray[enumerate++] = item.Ticks;
            return destArray;
        }
    }

    public static class SyncPropDeserializerCollection
    {
        public static object GuidDeserializer(object source)
        {
            var guidBytes = source as byte[];
            // Any input other than a byte[] of exactly 16 bytes gives default(Guid) instead of
            // throwing.
            return guidBytes == null || guidBytes.Length != 16 ? default(Guid) : new Guid(guidBytes);
        }

        public static object GuidArrayDeserializer(object source)
        {
            var bytesArray = source as byte[][];
            if (bytesArray == null)
                return null;

            var guidArray = new Guid[bytesArray.Length];
            for (var i = bytesArray.Length - 1; i >= 0; i--)
                guidArray[i] = bytesArray[i] != null && bytesArray[i].Length == 16 ? new Guid(bytesArray[i]) : default(Guid);
            return guidArray;
        }

        public static object DateTimeDeserializer(object source)
        {
            // Only a boxed long passes; a boxed int such as 5 fails the is long test and yields
            // default(DateTime).
            return source != null && source is long ? new DateTime((long)source) : default(DateTime);
        }

        public static object DateTimeArrayDeserializer(object source)
        {
            var srcArray = source as long[];
            if (srcArray == null)
                return null;

            var destArray = new DateTime[srcArray.Length];
            var enumerate = 0;
            // new DateTime throws ArgumentOutOfRangeException for negative ticks or ticks above
            // DateTime.MaxValue.Ticks, whereas TimeSpanArrayDeserializer accepts any long.
            foreach (var item in srcArray)
                destArray[enumerate++] = new DateTime(item);
            return destArray;
        }

        public static object TimeSpanDeserializer(object source)
        {
            return source != null && source is long ? new TimeSpan((long)source) : default(TimeSpan);
        }

        public static object TimeSpanArrayDeserializer(object source)
        {
            var srcArray = source as long[];
            if (srcArray == null)
                return null;

            var destArray = new TimeSpan[srcArray.Length];
            var enumerate = 0;
            foreach (var item in srcArray)
                destArray[enumerate++] = new TimeSpan(item);
            return destArray;
        }
    }
}
