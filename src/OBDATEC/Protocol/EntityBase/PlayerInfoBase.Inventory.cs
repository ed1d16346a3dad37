using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The client's item calls on its player, registered so that they are sent with their
    /// parameter types; the server answers them, so the client never runs these.
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView>
    {
        [EntityRPC(ID = (byte)PlayerInfoRPC.SendGMCommand)]
        protected void RPC_ToServer_SendGMCommand(string command)
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.EquipOperation)]
        protected void RPC_ToServer_EquipOperation(int operation, int equipPos, int itemPos)
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.DropItem)]
        protected void RPC_ToServer_DropItem(string containerName, int containerPos, int dropNum)
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.DecomposeAvatar)]
        protected void RPC_ToServer_DecomposeAvatar(string containerName, int containerPos)
        {
        }
    }
}
