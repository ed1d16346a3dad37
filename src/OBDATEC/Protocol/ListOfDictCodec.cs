using System.Collections.Generic;
using LitJson;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// A list of NormalDictCodec dictionaries as one JSON array of objects. Empty text is an
    /// empty list.
    /// </summary>
    public static class ListOfDictCodec
    {
        public static string Encode(List<Dictionary<string, object>> data)
        {
            return JsonMapper.ToJson(data);
        }

        public static List<Dictionary<string, object>> Decode(string data)
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            if (string.IsNullOrEmpty(data))
            {
                return list;
            }
            JsonData json = JsonMapper.ToObject(data);
            for (int i = 0; i < json.Count; i++)
            {
                list.Add(NormalDictCodec.Decode(json[i].ToJson()));
            }
            return list;
        }
    }
}
