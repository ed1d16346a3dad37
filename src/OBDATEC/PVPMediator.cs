using System;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    /// <summary>
    /// Tells the PVP screens about players coming into view, leaving it and changing state, and
    /// which players are on the own team.
    /// </summary>
    public class PVPMediator : BasePlayerInfoMediator<PVPMediator>
    {
        public Action<PlayerInfo> PlayerSpawn = delegate { };
        public Action<PlayerInfo> PlayerDespawn = delegate { };
        public Action<PlayerInfo> PlayerStateChange = delegate { };

        /// <summary>
        /// The own player and the members of its team are teammates.
        /// </summary>
        public bool IsTeammate(string playerName)
        {
            if (_ownerInfo == null)
                return false;
            if (_ownerInfo.PlayerName == playerName)
                return true;
            return _ownerInfo.TeamData != null && _ownerInfo.TeamData.MemberList.Contains(playerName);
        }
    }
}
