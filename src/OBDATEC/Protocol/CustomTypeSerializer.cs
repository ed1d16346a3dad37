using System;
using UnityEngine;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// The byte layouts of the Photon custom types (CustomTypeCode): Vector3 as three floats,
    /// DateTime as its binary form (ticks and kind).
    /// </summary>
    public static class CustomTypeSerializer
    {
        public static byte[] SerializeVector3(object customObject)
        {
            Vector3 v = (Vector3)customObject;
            byte[] bytes = new byte[12];
            BitConverter.GetBytes(v.x).CopyTo(bytes, 0);
            BitConverter.GetBytes(v.y).CopyTo(bytes, 4);
            BitConverter.GetBytes(v.z).CopyTo(bytes, 8);
            return bytes;
        }

        public static object DeserializeVector3(byte[] bytes)
        {
            return new Vector3(BitConverter.ToSingle(bytes, 0), BitConverter.ToSingle(bytes, 4), BitConverter.ToSingle(bytes, 8));
        }

        public static byte[] SerializeDateTime(object customObject)
        {
            return BitConverter.GetBytes(((DateTime)customObject).ToBinary());
        }

        public static object DeserializeDateTime(byte[] bytes)
        {
            return DateTime.FromBinary(BitConverter.ToInt64(bytes, 0));
        }
    }
}
