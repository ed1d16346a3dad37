using System.Collections.Generic;

namespace Protocol
{
    /// <summary>
    /// The party the player is in (PlayerInfo.TeamData; null while in none): its members' names.
    /// </summary>
    public class TeamData
    {
        public HashSet<string> MemberList = new HashSet<string>();
    }
}
