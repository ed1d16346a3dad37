using System.Collections.Generic;
using LitJson;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// A string-keyed dictionary as text (a JSON object): ints, longs, doubles, bools and strings
    /// keep their type; a nested dictionary or list is written as a JSON object or array.
    /// </summary>
    public static class NormalDictCodec
    {
        public static string Encode(Dictionary<string, object> dict)
        {
            return JsonMapper.ToJson(dict);
        }

        public static Dictionary<string, object> Decode(string text)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            if (string.IsNullOrEmpty(text))
            {
                return dict;
            }
            JsonData data = JsonMapper.ToObject(text);
            foreach (string key in data.Keys)
            {
                dict[key] = ToValue(data[key]);
            }
            return dict;
        }

        private static object ToValue(JsonData value)
        {
            if (value == null)
            {
                return null;
            }
            if (value.IsInt) return (int)value;
            if (value.IsLong) return (long)value;
            if (value.IsDouble) return (double)value;
            if (value.IsBoolean) return (bool)value;
            if (value.IsString) return (string)value;
            if (value.IsArray)
            {
                List<object> list = new List<object>();
                for (int i = 0; i < value.Count; i++)
                {
                    list.Add(ToValue(value[i]));
                }
                return list;
            }
            Dictionary<string, object> dict = new Dictionary<string, object>();
            foreach (string key in value.Keys)
            {
                dict[key] = ToValue(value[key]);
            }
            return dict;
        }
    }
}
