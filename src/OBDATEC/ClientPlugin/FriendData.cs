namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// One player as the community screens show him: a friend, a blocked player, a search answer
    /// or a nearby player built on the client (UIObjPlayerInfoList).
    /// </summary>
    public class FriendData
    {
        public string Name;
        public int Level;
        /// <summary>
        /// The last logout time as DateTime.ToBinary.
        /// </summary>
        public long LastQuit;
        /// <summary>
        /// The class: 1 and 2 are the two player classes (PlayerInfo.PlayerClass).
        /// </summary>
        public int Career;
        public bool IsOnline;
        /// <summary>
        /// The channel ("flow") the player is on while online.
        /// </summary>
        public int Flow;
        public string GuildName;
        public string Mood;
    }
}
