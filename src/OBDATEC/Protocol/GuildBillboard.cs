namespace OBDATEC.Protocol
{
    /// <summary>
    /// A billboard as the server sends it, in three encoded parts: Last, the player's (or class's)
    /// entry of the previous period, New, the current one (NormalDictCodec texts), and Top, a
    /// NormalDictCodec text whose "content" is the ranking (ListOfDictCodec text). A part may be
    /// empty.
    /// </summary>
    public class GuildBillboard
    {
        public string Last = string.Empty;
        public string New = string.Empty;
        public string Top = string.Empty;
    }
}
