using System;
using System.Collections.Generic;
using LitJson;

namespace Protocol
{
    /// <summary>
    /// The party the player is in (PlayerInfo.TeamData; null while in none): its members' names and,
    /// as the team and mission pages read them, its id, captain, the quest it is for and the
    /// members' online state and fatigue (in MemberList's order), their data as JSON text.
    /// </summary>
    public class TeamData
    {
        public HashSet<string> MemberList = new HashSet<string>();
        public Guid TeamUID;
        public string CaptainName = string.Empty;
        public string AppName = string.Empty;
        public int SceneMainID;
        public int MatchQuestID;
        public List<int> OnlineList = new List<int>();
        public List<int> FlowList = new List<int>();
        public string MemberData = "{}";

        /// <summary>
        /// The team as the server's TeamAck sends it: a JSON object of the fields above
        /// (MemberList and OnlineList arrays in step, MemberData an object of each member's JSON
        /// text); an empty text is no team (null).
        /// </summary>
        public static TeamData Decode(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            JsonData json = JsonMapper.ToObject(text);
            TeamData team = new TeamData();
            team.TeamUID = new Guid((string)json["TeamUID"]);
            team.CaptainName = (string)json["CaptainName"];
            team.SceneMainID = (int)json["SceneMainID"];
            team.MatchQuestID = (int)json["MatchQuestID"];
            for (int i = 0; i < json["MemberList"].Count; i++)
            {
                team.MemberList.Add((string)json["MemberList"][i]);
                team.OnlineList.Add((int)json["OnlineList"][i]);
            }
            team.MemberData = json["MemberData"].ToJson();
            return team;
        }
    }
}
