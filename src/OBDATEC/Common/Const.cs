using OBDATEC.Protocol.EntityBase;

namespace OBDATEC.Common
{
    /// <summary>
    /// Names the hub's purchase calls use (callers bring them in with "using static"): the
    /// mall services by their mall table ID, and the player call and sub-command that buy one.
    /// </summary>
    public static class Const
    {
        public enum KakinService
        {
            BaggageSize = 20900403,
        }

        /// <summary>
        /// The player call that carries a purchase: a MiscCmd.
        /// </summary>
        public enum RPCName : byte
        {
            ServerGetItemKakinScroll = (byte)PlayerInfoRPC.MiscCmd,
        }

        /// <summary>
        /// The MiscCmd sub-command of a purchase from the mall.
        /// </summary>
        public enum GameChargeCmd
        {
            Cmd = (int)PlayerInfoRPC_MiscCmd.MallKakin,
        }

        /// <summary>
        /// A role's tutorial state once the tutorial is done or skipped (UICreateController).
        /// </summary>
        public const int TUTORIALFINISHSTATE = 2;

        /// <summary>
        /// Table scales are percentages: Scale / PERCENTBASE is added to 1.
        /// </summary>
        public const int PERCENTBASE = 100;
    }
}
