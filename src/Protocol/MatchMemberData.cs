namespace Protocol
{
    /// <summary>
    /// One member of a quest party (MatchData): who, whether ready, and where the member plays
    /// (game server and channel).
    /// </summary>
    public class MatchMemberData
    {
        public string PlayerName;
        public int PlayerClass;
        public int PlayerLevel;
        public bool IsReady;
        public string GameServer;
        public int Mapserial;
    }
}
