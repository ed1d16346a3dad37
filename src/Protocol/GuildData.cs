using System;
using System.Collections.Generic;
using OBDATEC.Protocol;

namespace Protocol
{
    /// <summary>
    /// The player's class ("guild") as the server sends it (MainUIMediator.PlayerGuildData): a
    /// NormalDictCodec text with guild_uid, guild_name, guild_remark (the description),
    /// top_message, join_set (a GuildApplySetting), system_guild, guild_rp (the class's total RP)
    /// and member_data, the members by role name, each a dictionary with the member keys of
    /// UIClassHelper (role_name, guild_pos, is_online, ...).
    /// </summary>
    public class GuildData
    {
        public long GuildUID;
        public string GuildName = string.Empty;
        public string Description = string.Empty;
        public string TopMessage = string.Empty;
        public int GuildApplySetting;
        public int SystemGuild;
        public int TotalRP;
        public Dictionary<string, Dictionary<string, object>> MemberDict = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>
        /// Empty or missing text is no class: an empty GuildData.
        /// </summary>
        public static GuildData Decode(string data)
        {
            GuildData guild = new GuildData();
            if (string.IsNullOrEmpty(data))
            {
                return guild;
            }
            Dictionary<string, object> dict = NormalDictCodec.Decode(data);
            object value;
            if (dict.TryGetValue("guild_uid", out value)) guild.GuildUID = Convert.ToInt64(value);
            if (dict.TryGetValue("guild_name", out value)) guild.GuildName = (string)value;
            if (dict.TryGetValue("guild_remark", out value)) guild.Description = (string)value;
            if (dict.TryGetValue("top_message", out value)) guild.TopMessage = (string)value;
            if (dict.TryGetValue("join_set", out value)) guild.GuildApplySetting = Convert.ToInt32(value);
            if (dict.TryGetValue("system_guild", out value)) guild.SystemGuild = Convert.ToInt32(value);
            if (dict.TryGetValue("guild_rp", out value)) guild.TotalRP = Convert.ToInt32(value);
            if (dict.TryGetValue("member_data", out value) && value is Dictionary<string, object>)
            {
                foreach (KeyValuePair<string, object> member in (Dictionary<string, object>)value)
                {
                    Dictionary<string, object> memberData = member.Value as Dictionary<string, object>;
                    if (memberData != null)
                    {
                        guild.MemberDict[member.Key] = memberData;
                    }
                }
            }
            return guild;
        }
    }
}
