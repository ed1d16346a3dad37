using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The server's enhance answer on the player. Kept here, beside its client side below,
    /// so that both join the build together once ContainerMediator compiles.
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView>
    {
        [EntityRPC(ID = (byte)PlayerInfoRPC.EnhanceEquipResult)]
        public abstract void RPC_FromServer_EnhanceEquipResult(int result);

        [EntityRPC(ID = (byte)PlayerInfoRPC.ManufacutreUpdate)]
        public abstract void RPC_FromServer_ManufacutreUpdate(int itemPos);
    }
}

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The equipment-growth answers on the player. The enhance answer (1 done, 0 refused) goes to
    /// the enhance page through ContainerMediator; the changed items come before it as
    /// ItemAdd/ItemRemove.
    /// </summary>
    public partial class PlayerInfo
    {
        public override void RPC_FromServer_EnhanceEquipResult(int result)
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.EnhaneCallback(result);
        }

        /// <summary>
        /// The enchant answers, handed to the enchant page through ContainerMediator: an enchant
        /// added or raised (Enchant), one drawn for a full equip that waits for the player's pick
        /// (EnchantPick), and the pick done (EnchantRepick); each carries the enchant's ID and comes
        /// after the equip's ItemAdd. The main player's setup calls it.
        /// </summary>
        private void SetGrowthHandlers()
        {
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.Enchant, (args, data) => BasePlayerInfoMediator<ContainerMediator>.Instance.EnchanCallback((int)args[0]));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.EnchantPick, (args, data) => BasePlayerInfoMediator<ContainerMediator>.Instance.PickCallback((int)args[0]));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.EnchantRepick, (args, data) => BasePlayerInfoMediator<ContainerMediator>.Instance.PickFinishCallback());
        }

        /// <summary>
        /// The manufactured item's backpack slot (the item itself came before it as ItemAdd), handed
        /// to the manufacture pages with the item.
        /// </summary>
        public override void RPC_FromServer_ManufacutreUpdate(int itemPos)
        {
            ItemBase item = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem(ContainerMediator.BackPack, itemPos);
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnManufactureItemFinished(item, itemPos);
        }
    }
}
