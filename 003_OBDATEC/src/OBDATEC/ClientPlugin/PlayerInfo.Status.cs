using OBDATEC.Protocol.EntityBase;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The options menu's answers on the player, handed to the hub.
    /// </summary>
    public partial class PlayerInfo
    {
        /// <summary>
        /// Sets the handler of the GM report's answer (1 kept, 0 not); the main player's setup
        /// calls it.
        /// </summary>
        private void SetStatusHandlers()
        {
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.CustomerServiceReport, (args, data) => MainUIMediator.Instance.OnGMReportFinished(args.Length > 0 ? (int)args[0] : 0));
        }
    }
}
