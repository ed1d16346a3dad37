using System.Collections.Generic;

namespace Protocol
{
    /// <summary>
    /// The party the player is in (PlayerInfo.TeamData; null while in none): its members' names.
    /// </summary>
    public class TeamData
    {
        public List<string> MemberList = new List<string>();
    }
}
