/*
 * Converts between a string-keyed dictionary and JSON text through LitJson. Encode hands the
 * dictionary straight to JsonMapper. Decode parses the text into a JsonData tree, and ToObject
 * walks that tree recursively: objects become dictionaries, arrays become List<object>, and leaves
 * become plain values. The number checks run int before long before double, so a number comes back
 * as the narrowest of those kinds that LitJson reports.
 */
using System.Collections.Generic;

using LitJson;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// A string-keyed dictionary as a JSON object. Decoded numbers are int when they fit, else
    /// long or double; nested objects become dictionaries and arrays lists.
    /// </summary>
    public static class NormalDictCodec
    {
        public static string Encode(Dictionary<string, object> data)
        {
            return JsonMapper.ToJson(data);
        }

        public static Dictionary<string, object> Decode(string data)
        {
            // Nothing stored (an empty text) is an empty dictionary.
            if (string.IsNullOrEmpty(data))
            {
                return new Dictionary<string, object>();
            }
            // If the top-level JSON is not an object, such as an array or a bare number, the as
            // cast gives null instead of a dictionary.
            return ToObject(JsonMapper.ToObject(data)) as Dictionary<string, object>;
        }

        private static object ToObject(JsonData json)
        {
            // A null child stays as a null entry in its dictionary or list.
            if (json == null)
            {
                return null;
            }
            if (json.IsObject)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                foreach (string key in json.Keys)
                {
                    dict[key] = ToObject(json[key]);
                }
                return dict;
            }
            if (json.IsArray)
            {
                List<object> list = new List<object>();
                for (int i = 0; i < json.Count; i++)
                {
                    list.Add(ToObject(json[i]));
                }
                return list;
            }
            if (json.IsString)
            {
                return (string)json;
            }
            if (json.IsInt)
            {
                return (int)json;
            }
            if (json.IsLong)
            {
                return (long)json;
            }
            if (json.IsDouble)
            {
                return (double)json;
            }
            // Any JsonData that is none of the kinds above is read as a boolean.
            return (bool)json;
        }
    }
}
