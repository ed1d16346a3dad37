// Stand-in for the game server's shops (not part of the game's scripts): each role's purse
// (diamonds and money) kept in memory, and the answers to the premium mall (MiscCmd MallKakin: a
// gacha draw, a gift box or an item), the NPC store (StoreShop, StoreSell) and store receipts
// (ReceivePurchase), the bag's plus (MallKakin BaggageSize) and the AP purchase (MallKakin 0).
// Every answer is worked out from the request, the shipped tables and the purse: the price is
// checked and taken here, a gacha draws from the capsule table with a random roll.
// There is no store to verify a receipt with, so no receipt is ever paid out: diamonds come only
// from Grant, which only a test calls for them.
using System;
using System.Collections.Generic;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;
using Zenlebex.Framework;
using CoinType = OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType;

namespace GameServerStandIn
{
    public class Shops
    {
        /// <summary>
        /// The mall command's request types (KakinUtility): on the gacha page the currency's own
        /// number, on the item page ItemForDiamond.
        /// </summary>
        public const int ItemForDiamond = 5;

        /// <summary>
        /// The mall good the AP purchase sells (KakinCheckInfo.ItemAPFull).
        /// </summary>
        public const int APFull = 20900400;

        /// <summary>
        /// StoreResult's first number: a buy or a sell.
        /// </summary>
        public const int StoreBuy = 0;
        public const int StoreSell = 1;

        public class Purse
        {
            public Dictionary<CoinType, int> Coins = new Dictionary<CoinType, int>();

            /// <summary>
            /// Mall goods bought so far, by mall ID (MallTable.LimitTime).
            /// </summary>
            public Dictionary<int, int> Bought = new Dictionary<int, int>();

            /// <summary>
            /// The player has answered the diamond shop's age question as 20 or over.
            /// </summary>
            public bool Above20;

            public int this[CoinType coin]
            {
                get { int value; return Coins.TryGetValue(coin, out value) ? value : 0; }
                set { Coins[coin] = value; }
            }
        }

        private readonly GameServer _server;
        private readonly Dictionary<WBAvatarData, Purse> _purses = new Dictionary<WBAvatarData, Purse>();
        private readonly System.Random _random = new System.Random();

        private Shops(GameServer server)
        {
            _server = server;
        }

        public static Shops Register(GameServer server)
        {
            Shops shops = new Shops(server);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.ShopMallStatus] = shops.OnShopMallStatus;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.MallVersionCheck] = shops.OnMallVersionCheck;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.MallKakin] = shops.OnMallKakin;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GetDiamondTable] = shops.OnGetDiamondTable;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.StoreShop] = shops.OnStoreShop;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.StoreSell] = shops.OnStoreSell;
            server.PlayerRPCs[PlayerInfoRPC.ReceivePurchase] = shops.OnReceivePurchase;
            server.PlayerRPCs[PlayerInfoRPC.Above20] = shops.OnAbove20;
            // The player starts with the purse's money and diamonds (on every entry: the client's
            // counts start from nothing each time).
            server.PlayerAssured += client =>
            {
                SendCoin(client, shops.PurseOf(client.Role), CoinType.GameCoin);
                SendCoin(client, shops.PurseOf(client.Role), CoinType.Diamond);
                SendCoin(client, shops.PurseOf(client.Role), CoinType.Exchange);
            };
            return shops;
        }

        public Purse PurseOf(WBAvatarData role)
        {
            Purse purse;
            if (!_purses.TryGetValue(role, out purse))
            {
                purse = new Purse();
                _purses[role] = purse;
            }
            return purse;
        }

        /// <summary>
        /// Adds to a role's purse: a cleared quest's money (Battle), or a test's grant of diamonds
        /// or money the role would otherwise have earned or bought.
        /// </summary>
        public void Grant(WBAvatarData role, CoinType coin, int amount)
        {
            PurseOf(role)[coin] += amount;
            GameServer.Client client = _server.FindClient(role);
            if (client != null)
            {
                SendCoin(client, PurseOf(role), coin);
            }
        }

        /// <summary>
        /// The premium page's check of its mall table (version): with the server's version, the
        /// goods the page may list with the player's buy record of each (MallListRefresh: mall ID
        /// to AccountBuyRecordData), then MallVersionCheckEnd; another version gets neither.
        /// </summary>
        private void OnMallVersionCheck(GameServer.Client client, long[] args, string json)
        {
            if (args == null || args.Length != 1 || args[0] != MallTable.Version)
            {
                Debug.LogWarning("[GameServer] MallVersionCheck: the client's mall table is not version " + MallTable.Version);
                return;
            }
            Purse purse = PurseOf(client.Role);
            Dictionary<string, object> goods = new Dictionary<string, object>();
            foreach (MallTable good in BaseData<int, MallTable>.Data.Values)
            {
                int bought;
                purse.Bought.TryGetValue(good.ID, out bought);
                goods[good.ID.ToString()] = new AccountBuyRecordData(bought, DateTime.MinValue).ToString();
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.MallListRefresh, null, NormalDictCodec.Encode(goods));
            client.SendMiscAck(PlayerInfoRPC_MiscAck.MallVersionCheckEnd, null, string.Empty);
        }

        /// <summary>
        /// The diamond shop's check of its product table (version): with the server's version,
        /// every product of the table with the player's buy count (DiamondTableFileRefresh:
        /// product ID to count; no receipt is paid here, so none is bought).
        /// </summary>
        private void OnGetDiamondTable(GameServer.Client client, long[] args, string json)
        {
            if (args == null || args.Length != 1 || args[0] != DiamondTable.Version)
            {
                Debug.LogWarning("[GameServer] GetDiamondTable: the client's diamond table is not version " + DiamondTable.Version);
                return;
            }
            Dictionary<string, object> products = new Dictionary<string, object>();
            foreach (string product in BaseData<string, DiamondTable>.Data.Keys)
            {
                products[product] = "0";
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.DiamondTableFileRefresh, null, NormalDictCodec.Encode(products));
        }

        /// <summary>
        /// The mall's goods on sale (ShopMallStatus: mall ID to "1", as DataStatus reads it): every
        /// good of the mall table, less those the player has bought up to their limit.
        /// </summary>
        private void OnShopMallStatus(GameServer.Client client, long[] args, string json)
        {
            Purse purse = PurseOf(client.Role);
            Dictionary<string, object> status = new Dictionary<string, object>();
            foreach (MallTable good in BaseData<int, MallTable>.Data.Values)
            {
                int bought;
                purse.Bought.TryGetValue(good.ID, out bought);
                status[good.ID.ToString()] = good.LimitTime > 0 && bought >= good.LimitTime ? "0" : "1";
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.ShopMallStatus, null, NormalDictCodec.Encode(status));
        }

        /// <summary>
        /// (type, mall table version, mall ID, count), as KakinUtility/KakinDoubleBtn send it (the
        /// tutorial's gacha, GachaPage, sends one value more, which changes nothing). The
        /// good must be in the client's version of the mall table, the type must be the one its
        /// page and currency give, a ten-draw only where the good allows it, within the good's
        /// buy limit, and the purse must hold the price (the sale price when there is one). Then
        /// the price is taken and the good given: a gacha machine (GroupNum) draws count prizes
        /// (Egg AnimationOne/AnimationTen: the item IDs), a gift box gives all it holds (Egg
        /// GiftBox: item ID and count pairs, as GiftBoxRoot reads them), an item of
        /// the item page goes to the backpack.
        /// </summary>
        private void OnMallKakin(GameServer.Client client, long[] args, string json)
        {
            if (args != null && args.Length == 1 && args[0] == (long)Const.KakinService.BaggageSize)
            {
                ExpandBag(client);
                return;
            }
            if (args != null && args.Length == 1 && args[0] == 0)
            {
                FillAP(client);
                return;
            }
            MallTable good;
            if (args == null || args.Length < 4 || !BaseData<int, MallTable>.Data.TryGetValue((int)args[2], out good))
            {
                Debug.LogWarning("[GameServer] MallKakin: no such mall good");
                return;
            }
            int type = (int)args[0], count = (int)args[3];
            bool isEgg = BaseData<int, EggTable>.Data.ContainsKey(good.ID);
            bool isGacha = isEgg && good.GroupNum > 0;
            if (args[1] != MallTable.Version)
            {
                Debug.LogWarning("[GameServer] MallKakin: the client's mall table is version " + args[1] + ", not " + MallTable.Version);
                return;
            }
            if (type != (good.Page == 2 ? ItemForDiamond : (int)good.CurrencyType) || (good.Page == 2 && good.CurrencyType != CoinType.Diamond))
            {
                Debug.LogWarning("[GameServer] MallKakin: good " + good.ID + " is not sold for request type " + type);
                return;
            }
            if (count < 1 || (isGacha && count != 1 && (count != 10 || good.SkillTen == 0)) || (isEgg && !isGacha && count != 1))
            {
                Debug.LogWarning("[GameServer] MallKakin: good " + good.ID + " is not sold " + count + " at once");
                return;
            }
            Purse purse = PurseOf(client.Role);
            int bought;
            purse.Bought.TryGetValue(good.ID, out bought);
            if (good.LimitTime > 0 && bought + count > good.LimitTime)
            {
                Debug.LogWarning("[GameServer] MallKakin: good " + good.ID + " is sold out for this player");
                return;
            }
            int price = PriceOf(good) * count;
            if (purse[good.CurrencyType] < price)
            {
                Debug.LogWarning("[GameServer] MallKakin: " + price + " " + good.CurrencyType + " needed, the player has " + purse[good.CurrencyType]);
                return;
            }

            List<long> given = new List<long>();
            List<long> shown = new List<long>();
            if (isGacha)
            {
                for (int i = 0; i < count; i++)
                {
                    given.Add(Draw(BaseData<int, EggTable>.Data[good.ID]));
                }
            }
            else if (isEgg)
            {
                foreach (ItemUnit prize in BaseData<int, EggTable>.Data[good.ID].ItemList.Values)
                {
                    given.Add(prize.ID);
                }
            }
            else
            {
                given.Add(good.ID);
            }
            // Room for every prize in a slot of its own, as if none joined a stack.
            if (_server.Items.BagOf(client).Items.Count + given.Count > _server.Items.BagOf(client).Size)
            {
                Debug.LogWarning("[GameServer] MallKakin: the backpack has no room for " + given.Count + " items");
                return;
            }
            int goodsCount = isEgg ? 1 : good.GoodsCount * count;
            foreach (long itemID in given)
            {
                shown.Add(itemID);
                if (isEgg && !isGacha)
                {
                    shown.Add(goodsCount);
                }
                if (!_server.Items.AddItem(client, (int)itemID, goodsCount))
                {
                    Debug.LogWarning("[GameServer] MallKakin: item " + itemID + " could not be given");
                }
            }
            purse[good.CurrencyType] -= price;
            purse.Bought[good.ID] = bought + count;
            SendCoin(client, purse, good.CurrencyType);
            if (isEgg)
            {
                PlayerInfoRPC_Egg cmd = isGacha ? (count == 10 ? PlayerInfoRPC_Egg.AnimationTen : PlayerInfoRPC_Egg.AnimationOne) : PlayerInfoRPC_Egg.GiftBox;
                client.SendPlayerRPC(PlayerInfoRPC.Egg, (int)cmd, shown.ToArray());
            }
        }

        /// <summary>
        /// One prize of the capsule: a roll below the sum of the chances (Prob[0]) picks the prize
        /// whose share it falls in, in file order.
        /// </summary>
        private int Draw(EggTable capsule)
        {
            int total = 0;
            foreach (ItemUnit prize in capsule.ItemList.Values)
            {
                total += prize.Prob[0];
            }
            int roll = _random.Next(total);
            foreach (ItemUnit prize in capsule.ItemList.Values)
            {
                roll -= prize.Prob[0];
                if (roll < 0)
                {
                    return prize.ID;
                }
            }
            return -1;
        }

        /// <summary>
        /// (store ID, item ID, count): the store must sell the item to the player's class, and the
        /// purse hold MoneyVal × count money. The items go to the backpack (ItemStack × count) and
        /// the money is taken. StoreResult (buy, 1 or 0, item ID, count) either way.
        /// </summary>
        private void OnStoreShop(GameServer.Client client, long[] args, string json)
        {
            Dictionary<int, StoreData> store;
            StoreData goods = null;
            bool ok = args != null && args.Length == 3 && args[2] > 0
                && StoreData.DataDict.TryGetValue((int)args[0], out store) && store.TryGetValue((int)args[1], out goods)
                && goods.CareerCond.Contains((PlayerClass)client.Role.Career);
            Purse purse = PurseOf(client.Role);
            long price = ok ? goods.MoneyVal * args[2] : 0;
            ok = ok && purse[CoinType.GameCoin] >= price
                && _server.Items.AddItem(client, goods.ItemID, goods.ItemStack * (int)args[2]);
            if (ok)
            {
                purse[CoinType.GameCoin] -= (int)price;
                SendCoin(client, purse, CoinType.GameCoin);
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.StoreResult,
                new long[] { StoreBuy, ok ? 1 : 0, args != null && args.Length > 1 ? args[1] : 0, args != null && args.Length > 2 ? args[2] : 0 }, null);
        }

        /// <summary>
        /// (slot, count, slot, count, …), as StoreMediator.SendRPCStoreSell flattens its list: each
        /// slot must hold that many of an item that is not worn. All or nothing: the items leave the
        /// backpack and their table price (MoneyValue each) is paid. StoreResult (sell, 1 or 0).
        /// </summary>
        private void OnStoreSell(GameServer.Client client, long[] args, string json)
        {
            Inventory.Bag bag = _server.Items.BagOf(client);
            bool ok = args != null && args.Length > 0 && args.Length % 2 == 0;
            int earned = 0;
            for (int i = 0; ok && i < args.Length; i += 2)
            {
                Inventory.ServerItem item;
                int price = 0;
                ok = bag.Items.TryGetValue((int)args[i], out item) && args[i + 1] > 0 && args[i + 1] <= item.Stack
                    && !bag.Worn.ContainsValue((int)args[i]) && SellPrice(item.ItemID, out price);
                if (ok)
                {
                    earned += price * (int)args[i + 1];
                }
            }
            if (ok)
            {
                for (int i = 0; i < args.Length; i += 2)
                {
                    Inventory.Take(client, bag, (int)args[i], (int)args[i + 1]);
                }
                Purse purse = PurseOf(client.Role);
                purse[CoinType.GameCoin] += earned;
                SendCoin(client, purse, CoinType.GameCoin);
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.StoreResult, new long[] { StoreSell, ok ? 1 : 0 }, null);
        }

        private static bool SellPrice(int itemID, out int price)
        {
            price = 0;
            if (UsableItemData.Data.ContainsKey(itemID))
            {
                price = UsableItemData.Data[itemID].MoneyValue;
            }
            else if (UnUsableItemData.Data.ContainsKey(itemID))
            {
                price = UnUsableItemData.Data[itemID].MoneyValue;
            }
            else if (EquipData.Data.ContainsKey(itemID))
            {
                price = EquipData.Data[itemID].MoneyValue;
            }
            else if (AvatarGroupData.Data.ContainsKey(itemID))
            {
                price = AvatarGroupData.Data[itemID].CurrencyValue;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A store receipt (SendRPCPurchase/SendRPCPurchaseAll). A receipt can only be honoured
        /// once the store that issued it confirms it, and there is no store here: every receipt
        /// is refused and nothing is paid.
        /// </summary>
        private void OnReceivePurchase(GameServer.Client client, object[] args)
        {
            Debug.LogWarning("[GameServer] ReceivePurchase: the receipt cannot be verified; nothing is paid");
        }

        /// <summary>
        /// The age gate's answer (UIObjKaKinAgeFlow02): kept with the role and confirmed with Egg
        /// Above20 (1).
        /// </summary>
        private void OnAbove20(GameServer.Client client, object[] args)
        {
            PurseOf(client.Role).Above20 = true;
            client.SendPlayerRPC(PlayerInfoRPC.Egg, (int)PlayerInfoRPC_Egg.Above20, new long[] { 1 });
        }

        /// <summary>
        /// The purse's new amount of the currency (PropMiscUpdate: coin type, amount).
        /// </summary>
        /// <summary>
        /// The bag's plus (the mall service BaggageSize, its only number): the service's price
        /// buys its GoodsCount more backpack slots, while the bag is under the Constant
        /// Baggagenumber's Value02; the client is told the new size (BaggageNum).
        /// </summary>
        private void ExpandBag(GameServer.Client client)
        {
            MallTable good = BaseData<int, MallTable>.Data[(int)Const.KakinService.BaggageSize];
            Inventory.Bag bag = _server.Items.BagOf(client);
            if (bag.Size >= BaseData<string, Constant>.Data["Baggagenumber"].Value02 || PurseOf(client.Role)[good.CurrencyType] < good.CurrencyValue)
            {
                Debug.LogWarning("[GameServer] MallKakin: the bag is at its cap or the player lacks the price");
                return;
            }
            Grant(client.Role, good.CurrencyType, -good.CurrencyValue);
            bag.Size += good.GoodsCount;
            client.SendPlayerRPC(PlayerInfoRPC.BaggageNum, bag.Size);
        }

        /// <summary>
        /// The top bar's AP purchase (KakinCheckInfo's APBuyCheck: MallKakin with the single
        /// number 0): the price of the mall good ItemAPFull (20900400) fills the role's AP to its
        /// maximum, while the purse holds it.
        /// </summary>
        private void FillAP(GameServer.Client client)
        {
            MallTable good = BaseData<int, MallTable>.Data[APFull];
            int price = PriceOf(good);
            if (PurseOf(client.Role)[good.CurrencyType] < price)
            {
                Debug.LogWarning("[GameServer] MallKakin: the AP refill costs " + price + " " + good.CurrencyType + ", the player has less");
                return;
            }
            Grant(client.Role, good.CurrencyType, -price);
            _server.AP.Fill(client);
        }

        /// <summary>A mall good's price: its sale price while it has one.</summary>
        private static int PriceOf(MallTable good)
        {
            return good.CurrencyValue_sales > 0 ? good.CurrencyValue_sales : good.CurrencyValue;
        }

        private static void SendCoin(GameServer.Client client, Purse purse, CoinType coin)
        {
            client.SendPlayerRPC(PlayerInfoRPC.PropMiscUpdate, (int)coin, purse[coin]);
        }
    }
}
