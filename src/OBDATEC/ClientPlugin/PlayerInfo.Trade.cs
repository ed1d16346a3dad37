using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The server's trade calls on the player: an offer changed (side as
    /// UITransactionPlayerDataType, item IDs and numbers) and the end of the exchange (done, or
    /// the SystemMessageType saying why not).
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView>
    {
        [EntityRPC(ID = (byte)PlayerInfoRPC.SendTradeUpdate)]
        public abstract void RPC_FromServer_SendTradeUpdate(int traderType, int[] itemIDs, int[] itemStackNums);
        [EntityRPC(ID = (byte)PlayerInfoRPC.TradeConfirmResult)]
        public abstract void RPC_FromServer_TradeConfirmResult(bool isSuccess, int messageType);
    }
}

namespace OBDATEC.ClientPlugin
{
    using OBDATEC.Protocol.EntityBase;

    /// <summary>
    /// The server's trade answers: the trade page opens on TradeOpenMenu (the trader's name), the
    /// rest goes to MainUIMediator's trade events, where UITranCenterController listens.
    /// </summary>
    public partial class PlayerInfo
    {
        /// <summary>
        /// Sets the handlers of the trade's MiscAck answers; the main player's setup calls it.
        /// </summary>
        private void SetTradeHandlers()
        {
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.TradeOpenMenu, (args, traderName) => UITransactionHelper.Instance.TurnOn(traderName));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.TradeCancel, (args, data) => MainUIMediator.Instance.OnReceiveTradeCancelRPC(args.Length > 0 ? (int)args[0] : 0));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.TradeMoneyUpdate, (args, data) => MainUIMediator.Instance.OnReceiveTradeMoneyRPC(args));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.TraderOnSubmit, (args, data) => MainUIMediator.Instance.OnReceiveTraderSubmit(args));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.TradeSubmitCancel, (args, data) => MainUIMediator.Instance.OnReceiveTraderSubmit(args));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.TraderOnConfirm, (args, data) => MainUIMediator.Instance.OnReceiveTraderConfirm(args));
        }

        public override void RPC_FromServer_SendTradeUpdate(int traderType, int[] itemIDs, int[] itemStackNums)
        {
            MainUIMediator.Instance.OnReceiveTradeUpdateRPC(traderType, itemIDs, itemStackNums);
        }

        public override void RPC_FromServer_TradeConfirmResult(bool isSuccess, int messageType)
        {
            MainUIMediator.Instance.OnReceiveTradeConfirmResultRPC(isSuccess, messageType);
        }
    }
}
