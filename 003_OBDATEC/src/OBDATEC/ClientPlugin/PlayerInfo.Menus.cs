namespace OBDATEC.ClientPlugin
{
    using OBDATEC.Protocol;
    using OBDATEC.Protocol.EntityBase;

    /// <summary>
    /// What the player starts with for the menus: the GM level (the GM button shows for a GM).
    /// </summary>
    public partial class PlayerInfo
    {
        /// <summary>
        /// Sets the handler of the GM level answer (MiscAck PlayerGetGmLevel: the level first, 0 for
        /// none; the data the command sets the GM window lists); the main player's setup calls it.
        /// </summary>
        private void SetMenuHandlers()
        {
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.PlayerGetGmLevel, (args, data) =>
            {
                AvatarHelper.Instance.GmLevel = args != null && args.Length > 0 && args[0] > 0;
                AvatarHelper.Instance.GmCommandList = NormalListCodec.Decode(data).ConvertAll(name => (string)name);
            });
        }
    }
}
