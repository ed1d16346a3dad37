using OBDATEC.Common;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The server's system message on the player (e.g. a serial code's result), by its number.
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView>
    {
        [EntityRPC(ID = (byte)PlayerInfoRPC.SystemMsg)]
        public abstract void RPC_FromServer_SystemMsg(int msgID);
    }
}

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// Shows the server's system message in the one-button dialog.
    /// </summary>
    public partial class PlayerInfo
    {
        public override void RPC_FromServer_SystemMsg(int msgID)
        {
            MessageManager.Instance.SendMessage((SystemMessageType)msgID);
        }
    }
}
