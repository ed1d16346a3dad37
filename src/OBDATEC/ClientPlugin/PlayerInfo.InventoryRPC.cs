using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The server's item calls on the player. Kept here, beside their client side below,
    /// so that both join the build together once ContainerMediator compiles.
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView>
    {
        [EntityRPC(ID = (byte)PlayerInfoRPC.ItemAdd)]
        public abstract void RPC_FromServer_ItemAdd(string containerName, int itemPos, string itemData);
        [EntityRPC(ID = (byte)PlayerInfoRPC.ItemRemove)]
        public abstract void RPC_FromServer_ItemRemove(string containerName, int itemPos);
        [EntityRPC(ID = (byte)PlayerInfoRPC.EquipSlotUpdate)]
        public abstract void RPC_FromServer_EquipSlotUpdate(string equipPos, int itemPos);
        [EntityRPC(ID = (byte)PlayerInfoRPC.BaggageNum)]
        public abstract void RPC_FromServer_BaggageNum(int baggageNum);
    }
}

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The server's item calls, handed to the item mediators.
    /// </summary>
    public partial class PlayerInfo
    {
        public override void RPC_FromServer_ItemAdd(string containerName, int itemPos, string itemData)
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.ReceiveAddItem(containerName, itemPos, itemData);
        }

        public override void RPC_FromServer_ItemRemove(string containerName, int itemPos)
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.ReceiveRemoveItem(containerName, itemPos);
        }

        public override void RPC_FromServer_EquipSlotUpdate(string equipPos, int itemPos)
        {
            BasePlayerInfoMediator<EquipMediator>.Instance.ReceiveEquipSlotUpdate(equipPos, itemPos);
        }

        /// <summary>
        /// The backpack's number of slots: kept by ContainerMediator and as the backpack's size.
        /// </summary>
        public override void RPC_FromServer_BaggageNum(int baggageNum)
        {
            ContainerMediator container = BasePlayerInfoMediator<ContainerMediator>.Instance;
            container.BaggageNum = baggageNum;
            container.GetContainer<BaseContainer>(ContainerMediator.BackPack).MaxSize = baggageNum;
            container.OnExpandBaggageCallback();
        }
    }
}
