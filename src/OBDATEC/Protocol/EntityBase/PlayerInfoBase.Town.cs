using UnityEngine;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The client's calls on its player that the town sends (PlayerInfoRPC 1 to 29). A call is
    /// sent only under a registered RPC, whose parameters give the types it is checked against;
    /// the server answers it, so the client never runs these.
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView>
    {
        [EntityRPC(ID = (byte)PlayerInfoRPC.UpdateTargetPosition)]
        protected void RPC_ToServer_UpdateTargetPosition(Vector3 position, Vector3 targetPosition, Vector3 faceTo)
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.CreateInstance)]
        protected void RPC_ToServer_CreateInstance(int sceneMainID)
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.MiscCmd)]
        protected void RPC_ToServer_MiscCmd(int subCode, long[] args, string jsonData)
        {
        }

        [EntityRPC(ID = (byte)PlayerInfoRPC.UseItem)]
        protected void RPC_ToServer_UseItem(int slotList, int itemID, Vector3 faceTo, string target, bool isSkill)
        {
        }
    }
}
