using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The server's answer to a GM command, shown in the GM and debug windows.
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView>
    {
        [EntityRPC(ID = (byte)PlayerInfoRPC.ReceiveGMCommandFeedback)]
        public abstract void RPC_FromServer_ReceiveGMCommandFeedback(string message);
    }
}
