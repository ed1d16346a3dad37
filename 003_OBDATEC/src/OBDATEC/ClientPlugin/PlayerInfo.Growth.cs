using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The server's enhance answer on the player (J07). Kept here, beside its client side below,
    /// so that both join the build together once ContainerMediator compiles.
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView>
    {
        [EntityRPC(ID = (byte)PlayerInfoRPC.EnhanceEquipResult)]
        public abstract void RPC_FromServer_EnhanceEquipResult(int result);
    }
}

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The enhance answer (1 done, 0 refused), handed to the enhance page through ContainerMediator;
    /// the changed items come before it as ItemAdd/ItemRemove.
    /// </summary>
    public partial class PlayerInfo
    {
        public override void RPC_FromServer_EnhanceEquipResult(int result)
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.EnhaneCallback(result);
        }
    }
}
