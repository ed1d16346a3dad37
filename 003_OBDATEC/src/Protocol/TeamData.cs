using System;
using System.Collections.Generic;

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
    }
}
