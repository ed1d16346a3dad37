// Stand-in for the Photon client library (ExitGames.Client.Photon): what crossing the wire does
// to a value. Values are copied so that sender and receiver never share an object; custom types
// pass through their registered serialize/deserialize methods; a type the wire cannot carry
// throws.
using System;
using System.Collections;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    internal static class Wire
    {
        private class CustomType
        {
            public byte Code;
            public SerializeMethod Serialize;
            public DeserializeMethod Deserialize;
        }

        private static Dictionary<Type, CustomType> _customTypes = new Dictionary<Type, CustomType>();

        internal static bool Register(Type type, byte code, SerializeMethod serialize, DeserializeMethod deserialize)
        {
            if (type == null || serialize == null || deserialize == null || _customTypes.ContainsKey(type))
            {
                return false;
            }
            foreach (CustomType custom in _customTypes.Values)
            {
                if (custom.Code == code)
                {
                    return false;
                }
            }
            _customTypes[type] = new CustomType { Code = code, Serialize = serialize, Deserialize = deserialize };
            return true;
        }

        internal static Dictionary<byte, object> CopyParameters(Dictionary<byte, object> parameters)
        {
            return parameters == null ? null : (Dictionary<byte, object>)Copy(parameters);
        }

        internal static object Copy(object value)
        {
            if (value == null)
            {
                return null;
            }

            Type type = value.GetType();
            if (type == typeof(byte) || type == typeof(bool) || type == typeof(short) || type == typeof(int)
                || type == typeof(long) || type == typeof(float) || type == typeof(double) || type == typeof(string))
            {
                return value;
            }

            CustomType custom;
            if (_customTypes.TryGetValue(type, out custom))
            {
                return custom.Deserialize(custom.Serialize(value));
            }

            if (type.IsArray && type.GetArrayRank() == 1)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(Copy(source.GetValue(i)), i);
                }
                return copy;
            }

            if (value is IDictionary && (type == typeof(Hashtable)
                || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))))
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    copy.Add(Copy(entry.Key), Copy(entry.Value));
                }
                return copy;
            }

            throw new ArgumentException("Photon cannot serialize a value of type " + type.FullName);
        }
    }
}
