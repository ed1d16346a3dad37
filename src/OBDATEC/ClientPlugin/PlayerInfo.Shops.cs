using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The server's shop calls on the player: a mall good's draw or gift box (Egg: the
    /// PlayerInfoRPC_Egg command and the item IDs) and a currency's new amount (PropMiscUpdate:
    /// PlayerAccumulatePropBase.CoinType and amount). Kept beside their client side below, so
    /// that both join the build together once MainUIMediator compiles.
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView>
    {
        [EntityRPC(ID = (byte)PlayerInfoRPC.Egg)]
        public abstract void RPC_FromServer_Egg(int cmd, long[] list);
        [EntityRPC(ID = (byte)PlayerInfoRPC.PropMiscUpdate)]
        public abstract void RPC_FromServer_PropMiscUpdate(int coinType, int amount);
    }
}

namespace OBDATEC.ClientPlugin
{
    using OBDATEC.Protocol;
    using OBDATEC.Protocol.EntityBase;

    /// <summary>
    /// The server's shop answers, handed to the hub and the shop mediators.
    /// </summary>
    public partial class PlayerInfo
    {
        /// <summary>
        /// Sets the handlers of the shops' MiscAck answers; the main player's setup calls it.
        /// </summary>
        private void SetShopHandlers()
        {
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.StoreResult, BasePlayerInfoMediator<StoreMediator>.Instance.ReceiveStoreResult);
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.ShopMallStatus, (args, data) => BasePlayerInfoMediator<KakinMediator>.Instance.OnReceiveMallShopStatus(data));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.MallListRefresh, (args, data) => BasePlayerInfoMediator<KakinMediator>.Instance.OnReciveMallNormalList(NormalDictCodec.Decode(data)));
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.MallVersionCheckEnd, (args, data) => BasePlayerInfoMediator<KakinMediator>.Instance.OnReciveMallCheck());
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.DiamondTableFileRefresh, (args, data) => OnDiamondTable(NormalDictCodec.Decode(data)));
        }

        /// <summary>
        /// The diamond products on sale with the player's buy count of each (the answer to
        /// GetDiamondTable), handed to the diamond list.
        /// </summary>
        private void OnDiamondTable(System.Collections.Generic.Dictionary<string, object> products)
        {
            MainUIMediator hub = BasePlayerInfoMediator<MainUIMediator>.Instance;
            hub.ProductIDTimeGroup.Clear();
            foreach (System.Collections.Generic.KeyValuePair<string, object> product in products)
            {
                hub.ProductIDTimeGroup[product.Key] = new OBDATEC.Common.BillingUtility.ProductIDTimeGroup { BuyCount = int.Parse(product.Value.ToString()) };
            }
            hub.OnGetNewDiamondTable();
        }

        /// <summary>
        /// The mall goods open now (KakinMediator.IsOpen), as MallTableList rows.
        /// </summary>
        public System.Collections.ArrayList MyKaKinList
        {
            get
            {
                System.Collections.ArrayList list = new System.Collections.ArrayList();
                foreach (OBDATEC.Common.MallTable record in OBDATEC.Common.BaseData<int, OBDATEC.Common.MallTable>.Data.Values)
                {
                    if (BasePlayerInfoMediator<KakinMediator>.Instance.IsOpen(record.ID))
                    {
                        list.Add(new MallTableList(record));
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// The diamond shop's age gate: true once the player has said 20 or over
        /// (UIObjKaKinAgeFlow01/02; the server confirms it with Egg Above20).
        /// </summary>
        public bool Above20 { get; set; }

        public override void RPC_FromServer_Egg(int cmd, long[] list)
        {
            if (cmd == (int)PlayerInfoRPC_Egg.Above20)
            {
                Above20 = list != null && list.Length > 0 && list[0] != 0;
                return;
            }
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnEggRun(cmd, list);
        }

        public override void RPC_FromServer_PropMiscUpdate(int coinType, int amount)
        {
            switch ((PlayerAccumulatePropBase.CoinType)coinType)
            {
                case PlayerAccumulatePropBase.CoinType.Diamond:
                    BasePlayerInfoMediator<MainUIMediator>.Instance.ReceiveUpdateDiamond(amount);
                    break;
                case PlayerAccumulatePropBase.CoinType.GameCoin:
                    BasePlayerInfoMediator<MainUIMediator>.Instance.ReceiveUpdateMoney(amount);
                    break;
                case PlayerAccumulatePropBase.CoinType.Exchange:
                    BasePlayerInfoMediator<MainUIMediator>.Instance.ReceiveUpdateExchange(amount);
                    break;
            }
        }
    }
}
