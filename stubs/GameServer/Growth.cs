// Stand-in for the game server's equipment-growth answers (not part of the game's scripts): enhancing
// an equip (PlayerInfoRPC EnhanceEquip: the equip's backpack slot and (slot, count) pairs of
// materials). The materials' experience is worked out from the item tables as the enhance page
// shows it, the price (one money per experience point, the page's StrengNeedMoney) is taken from the
// purse, the materials are used up and the equip gains levels while its experience reaches the exp
// table's need, up to the cap the client's ContainerMediator.CanEquipLevelUp also checks. The answer
// is the changed items (ItemAdd/ItemRemove), the money (PropMiscUpdate) and EnhanceEquipResult
// (1 done, 0 refused).
using System.Collections.Generic;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;
using CoinType = OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType;

namespace GameServerStandIn
{
    public class Growth
    {
        private readonly GameServer _server;

        private Growth(GameServer server)
        {
            _server = server;
        }

        public static void Register(GameServer server)
        {
            server.PlayerRPCs[PlayerInfoRPC.EnhanceEquip] = new Growth(server).OnEnhanceEquip;
        }

        /// <summary>
        /// The experience a material gives: an equip its quality's AccessoryEXP once, an item its
        /// table's EnhanceExp for each one used.
        /// </summary>
        public static long MaterialExp(Inventory.ServerItem item, int count)
        {
            switch (item.Type)
            {
                case ItemType.Equip:
                    Constant exp;
                    if (!BaseData<string, Constant>.Data.TryGetValue("AccessoryEXP", out exp))
                    {
                        return 0;
                    }
                    int[] byQuality = { exp.Value01, exp.Value02, exp.Value03, exp.Value04, exp.Value05 };
                    int quality = EquipData.Data[item.ItemID].Quality;
                    return quality >= 1 && quality <= byQuality.Length ? byQuality[quality - 1] : 0;
                case ItemType.UsableItem:
                    return (long)UsableItemData.Data[item.ItemID].EnhanceExp * count;
                case ItemType.UnUsableItem:
                    return (long)UnUsableItemData.Data[item.ItemID].EnhanceExp * count;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The highest level the equip may reach now: the exp table's size for its quality, the
        /// equip's own limit and the next recast's level limit (none: no more levels).
        /// </summary>
        public static int LevelCap(Inventory.ServerItem equip)
        {
            EquipData data = EquipData.Data[equip.ItemID];
            List<long> expRef;
            ReforgeData reforge;
            if (!EquipExpData.DataDictExp.TryGetValue((byte)data.Quality, out expRef)
                || !ReforgeData.Data.TryGetValue(equip.ReforgeNum + 1, out reforge))
            {
                return 0;
            }
            return Mathf.Min(expRef.Count, Mathf.Min(data.EquipLevelLimit, reforge.LevelLimit));
        }

        /// <summary>
        /// Adds the experience level by level (each level needs the exp table's amount; what is
        /// left over stays); at the cap the rest is lost.
        /// </summary>
        public static void AddExp(Inventory.ServerItem equip, long exp)
        {
            List<long> expRef = EquipExpData.DataDictExp[(byte)EquipData.Data[equip.ItemID].Quality];
            int cap = LevelCap(equip);
            long total = equip.EnhanceExp + exp;
            while (equip.EnhanceLevel < cap && total >= expRef[equip.EnhanceLevel])
            {
                total -= expRef[equip.EnhanceLevel];
                equip.EnhanceLevel++;
            }
            equip.EnhanceExp = equip.EnhanceLevel < cap ? (int)total : 0;
        }

        private void OnEnhanceEquip(GameServer.Client client, object[] args)
        {
            if (client.Role == null || args.Length != 2 || !(args[0] is int) || !(args[1] is int[]))
            {
                return;
            }
            int equipPos = (int)args[0];
            int[] pairs = (int[])args[1];
            Inventory.Bag bag = _server.Items.BagOf(client);
            Inventory.ServerItem equip;
            long exp = 0;
            bool ok = bag.Items.TryGetValue(equipPos, out equip) && equip.Type == ItemType.Equip
                && equip.EnhanceLevel < LevelCap(equip) && pairs.Length > 0 && pairs.Length % 2 == 0;
            for (int i = 0; ok && i < pairs.Length; i += 2)
            {
                Inventory.ServerItem material = null;
                ok = pairs[i] != equipPos && pairs[i + 1] > 0 && bag.Items.TryGetValue(pairs[i], out material)
                    && pairs[i + 1] <= material.Stack && !bag.Worn.ContainsValue(pairs[i]);
                if (ok)
                {
                    exp += MaterialExp(material, pairs[i + 1]);
                }
            }
            Shops.Purse purse = _server.Shops.PurseOf(client.Role);
            if (!ok || purse[CoinType.GameCoin] < exp)
            {
                Debug.LogWarning("[Growth] enhance of slot " + equipPos + " refused");
                client.SendPlayerRPC(PlayerInfoRPC.EnhanceEquipResult, 0);
                return;
            }
            purse[CoinType.GameCoin] -= (int)exp;
            client.SendPlayerRPC(PlayerInfoRPC.PropMiscUpdate, (int)CoinType.GameCoin, purse[CoinType.GameCoin]);
            for (int i = 0; i < pairs.Length; i += 2)
            {
                Inventory.Take(client, bag, pairs[i], pairs[i + 1]);
            }
            AddExp(equip, exp);
            Inventory.SendItem(client, bag, equipPos);
            client.SendPlayerRPC(PlayerInfoRPC.EnhanceEquipResult, 1);
        }
    }
}
