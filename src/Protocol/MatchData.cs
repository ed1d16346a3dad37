using System;
using System.Collections.Generic;
using LitJson;

namespace Protocol
{
    /// <summary>
    /// A quest party (match) as the server sends it: a JSON text with the quest (SceneMain ID), the
    /// match's Guid, the team ID and the members, the captain first.
    /// </summary>
    public class MatchData
    {
        public long TeamID;
        public List<MatchMemberData> MemberList = new List<MatchMemberData>();

        /// <summary>
        /// The captain: Decode makes it the first member (null while the party is empty).
        /// </summary>
        public MatchMemberData CaptainData;

        /// <summary>
        /// Reads a match text; sets questID and guid to the match's quest and Guid when the text
        /// names them. An empty text gives an empty party and leaves them as they are.
        /// </summary>
        public static MatchData Decode(string data, ref int questID, ref Guid guid)
        {
            MatchData match = new MatchData();
            if (string.IsNullOrEmpty(data))
            {
                return match;
            }
            JsonData json = JsonMapper.ToObject(data);
            if (json.ContainsKey("QuestID"))
            {
                questID = (int)json["QuestID"];
            }
            if (json.ContainsKey("Guid"))
            {
                guid = new Guid((string)json["Guid"]);
            }
            if (json.ContainsKey("TeamID"))
            {
                match.TeamID = json["TeamID"].IsLong ? (long)json["TeamID"] : (int)json["TeamID"];
            }
            if (json.ContainsKey("MemberList"))
            {
                JsonData members = json["MemberList"];
                for (int i = 0; i < members.Count; i++)
                {
                    JsonData m = members[i];
                    MatchMemberData member = new MatchMemberData();
                    member.PlayerName = (string)m["PlayerName"];
                    member.PlayerClass = (int)m["PlayerClass"];
                    member.PlayerLevel = (int)m["PlayerLevel"];
                    member.IsReady = m.ContainsKey("IsReady") && (bool)m["IsReady"];
                    member.GameServer = m.ContainsKey("GameServer") ? (string)m["GameServer"] : string.Empty;
                    member.Mapserial = m.ContainsKey("Mapserial") ? (int)m["Mapserial"] : 0;
                    match.MemberList.Add(member);
                }
            }
            match.CaptainData = match.MemberList.Count > 0 ? match.MemberList[0] : null;
            return match;
        }
    }
}
