using System.Collections.Generic;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// The billboard answers (MiscAck BillboardDataGet / NewBillboardDataGet): a NormalDictCodec
    /// text with the parts "Last", "New" and "Top" of GuildBillboard.
    /// </summary>
    public static class BillboardCodec
    {
        /// <summary>
        /// Empty text, or a missing part, gives empty parts.
        /// </summary>
        public static GuildBillboard DecodeGuildBillboard(string data)
        {
            GuildBillboard billboard = new GuildBillboard();
            if (string.IsNullOrEmpty(data))
            {
                return billboard;
            }
            Dictionary<string, object> parts = NormalDictCodec.Decode(data);
            object part;
            if (parts.TryGetValue("Last", out part) && part is string) billboard.Last = (string)part;
            if (parts.TryGetValue("New", out part) && part is string) billboard.New = (string)part;
            if (parts.TryGetValue("Top", out part) && part is string) billboard.Top = (string)part;
            return billboard;
        }
    }
}
