using System.Collections.Generic;
using LitJson;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// A list as a JSON array, the list form of NormalDictCodec: strings stay strings, numbers
    /// come back as int when they fit, else long or double, objects as NormalDictCodec
    /// dictionaries. Empty text is an empty list.
    /// </summary>
    public static class NormalListCodec
    {
        public static string Encode(List<object> data)
        {
            return JsonMapper.ToJson(data);
        }

        public static List<object> Decode(string data)
        {
            List<object> list = new List<object>();
            if (string.IsNullOrEmpty(data))
            {
                return list;
            }
            JsonData json = JsonMapper.ToObject(data);
            for (int i = 0; i < json.Count; i++)
            {
                JsonData item = json[i];
                if (item == null)
                {
                    list.Add(null);
                }
                else if (item.IsString)
                {
                    list.Add((string)item);
                }
                else if (item.IsInt)
                {
                    list.Add((int)item);
                }
                else if (item.IsLong)
                {
                    list.Add((long)item);
                }
                else if (item.IsDouble)
                {
                    list.Add((double)item);
                }
                else if (item.IsBoolean)
                {
                    list.Add((bool)item);
                }
                else
                {
                    list.Add(item.IsObject ? (object)NormalDictCodec.Decode(item.ToJson()) : Decode(item.ToJson()));
                }
            }
            return list;
        }
    }
}
