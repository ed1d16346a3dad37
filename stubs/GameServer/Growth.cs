// Stand-in for the game server's equipment-growth answers (not part of the game's scripts): enhancing
// an equip (PlayerInfoRPC EnhanceEquip: the equip's backpack slot and (slot, count) pairs of
// materials). The materials' experience is worked out from the item tables as the enhance page
// shows it, the price (one money per experience point, the page's StrengNeedMoney) is taken from the
// purse, the materials are used up and the equip gains levels while its experience reaches the exp
// table's need, up to the cap the client's ContainerMediator.CanEquipLevelUp also checks. The answer
// is the changed items (ItemAdd/ItemRemove), the money (PropMiscUpdate) and EnhanceEquipResult
// (1 done, 0 refused).
// Recast and max-up (MiscCmd Reforge: the equip's slot, then the slot of the stone or of a second
// copy of the equip, or the chance stones added), enchant (MiscCmd Enchant: the equip's slot),
// the choice after an enchant drawn for a full equip (MiscCmd EnchantPick: the enchant slot to
// replace, 10 none) and manufacture (MiscCmd Manufacture: the recipe, then the source equip's slot
// or -1) take their money and materials from the tables the pages show them from and answer with the
// changed items; what is lacking is refused with the system message the page itself would show.
using System.Collections.Generic;
using Common;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;
using Zenlebex.Framework;
using CoinType = OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType;

namespace GameServerStandIn
{
    public class Growth
    {
        private readonly GameServer _server;
        private readonly System.Random _random = new System.Random();

        /// <summary>
        /// An enchant drawn for an equip whose slots were all taken, by role: the equip's slot and
        /// the enchant, until the player picks the slot it replaces (or none).
        /// </summary>
        private readonly Dictionary<WBAvatarData, int[]> _pendingEnchants = new Dictionary<WBAvatarData, int[]>();

        private Growth(GameServer server)
        {
            _server = server;
        }

        public static void Register(GameServer server)
        {
            Growth growth = new Growth(server);
            server.PlayerRPCs[PlayerInfoRPC.EnhanceEquip] = growth.OnEnhanceEquip;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.Reforge] = growth.OnReforge;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.Enchant] = growth.OnEnchant;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.EnchantPick] = growth.OnEnchantPick;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.Manufacture] = growth.OnManufacture;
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
    
        /// <summary>
        /// How many of the item the bag holds, over all its stacks.
        /// </summary>
        public static int CountOf(Inventory.Bag bag, int itemID)
        {
            int count = 0;
            foreach (Inventory.ServerItem item in bag.Items.Values)
            {
                if (item.ItemID == itemID)
                {
                    count += item.Stack;
                }
            }
            return count;
        }

        /// <summary>
        /// Takes num of the item from its stacks, first slot first.
        /// </summary>
        private static void TakeByID(GameServer.Client client, Inventory.Bag bag, int itemID, int num)
        {
            foreach (int pos in new List<int>(bag.Items.Keys))
            {
                Inventory.ServerItem item = bag.Items[pos];
                if (num > 0 && item.ItemID == itemID)
                {
                    int taken = Mathf.Min(num, item.Stack);
                    Inventory.Take(client, bag, pos, taken);
                    num -= taken;
                }
            }
        }

        private void TakeMoney(GameServer.Client client, int money)
        {
            Shops.Purse purse = _server.Shops.PurseOf(client.Role);
            purse[CoinType.GameCoin] -= money;
            client.SendPlayerRPC(PlayerInfoRPC.PropMiscUpdate, (int)CoinType.GameCoin, purse[CoinType.GameCoin]);
        }

        private static void Refuse(GameServer.Client client, SystemMessageType message, string what)
        {
            Debug.LogWarning("[Growth] " + what + " refused: " + message);
            client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)message);
        }

        /// <summary>
        /// The recast price of an equip's quality (constant Recast_Money, qualities 1-5), as the
        /// recast and max-up pages show it.
        /// </summary>
        public static int RecastMoney(int itemID)
        {
            Constant money = BaseData<string, Constant>.Data["Recast_Money"];
            int[] byQuality = { money.Value01, money.Value02, money.Value03, money.Value04, money.Value05 };
            int quality = EquipData.Data[itemID].Quality;
            return quality >= 1 && quality <= byQuality.Length ? byQuality[quality - 1] : 0;
        }

        /// <summary>
        /// (equip slot, second): when the second names a slot holding another, unworn copy of the
        /// equip, a max-up (MaxUpSourceConfrim): the copy is used up and the equip's recast count
        /// goes up by one. Else a recast: the row's ItemNum of its ItemID are used up and the count
        /// goes up with the chance Rate/100 %; when the second names a slot holding that item (the
        /// material UIObjStrengBottom sends) that is all, else it is the number of chance stones
        /// (UIObjRecastingBottom, at most the row's ProbItemNumAllowed), one point each. Both cost the quality's Recast_Money and stop at the equip
        /// table's ReforgeNum. The answer is the changed items (the equip last for a recast, the
        /// copy's removal last for a max-up: the max-up page waits for a removal).
        /// </summary>
        private void OnReforge(GameServer.Client client, long[] args, string json)
        {
            Inventory.Bag bag = _server.Items.BagOf(client);
            Inventory.ServerItem equip, copy;
            ReforgeData row;
            if (client.Role == null || args == null || args.Length != 2 || !bag.Items.TryGetValue((int)args[0], out equip)
                || equip.Type != ItemType.Equip)
            {
                return;
            }
            int equipPos = (int)args[0];
            bool maxUp = args[1] != args[0] && bag.Items.TryGetValue((int)args[1], out copy)
                && copy.Type == ItemType.Equip && copy.ItemID == equip.ItemID;
            if (equip.ReforgeNum >= EquipData.Data[equip.ItemID].ReforgeNum || !ReforgeData.Data.TryGetValue(equip.ReforgeNum + 1, out row))
            {
                Refuse(client, SystemMessageType.ArriveRecastMaximum, "reforge");
                return;
            }
            int money = RecastMoney(equip.ItemID);
            if (_server.Shops.PurseOf(client.Role)[CoinType.GameCoin] < money)
            {
                Refuse(client, SystemMessageType.MoneyNotEnough, "reforge");
                return;
            }
            if (maxUp)
            {
                if (bag.Worn.ContainsValue((int)args[1]))
                {
                    Refuse(client, SystemMessageType.EquipingCanNotBeReforgeMeterial, "max-up");
                    return;
                }
                TakeMoney(client, money);
                equip.ReforgeNum++;
                Inventory.SendItem(client, bag, equipPos);
                Inventory.Take(client, bag, (int)args[1], 1);
                return;
            }
            Inventory.ServerItem material;
            long stones = bag.Items.TryGetValue((int)args[1], out material) && material.ItemID == row.ItemID ? 0 : args[1];
            if (stones < 0 || stones > row.ProbItemNumAllowed || CountOf(bag, row.ItemID) < row.ItemNum)
            {
                Refuse(client, SystemMessageType.MeterialNotenough, "recast");
                return;
            }
            TakeMoney(client, money);
            TakeByID(client, bag, row.ItemID, row.ItemNum);
            if (_random.Next(10000) < row.Rate + stones * 100)
            {
                equip.ReforgeNum++;
            }
            Inventory.SendItem(client, bag, equipPos);
        }

        /// <summary>
        /// Draws one enchant from the equip's enchant groups: a group by its weight, then an
        /// enchant of it by its weight.
        /// </summary>
        private int DrawEnchant(EquipData data)
        {
            WeightedData group = Draw(data.EnchantData.DataList);
            WeightedDataList enchants;
            if (group == null || !EnchantGroup.DataDict.TryGetValue(System.Convert.ToInt32(group.Content), out enchants))
            {
                return 0;
            }
            WeightedData enchant = Draw(enchants.DataList);
            return enchant == null ? 0 : System.Convert.ToInt32(enchant.Content);
        }

        private WeightedData Draw(List<WeightedData> list)
        {
            int total = 0;
            foreach (WeightedData entry in list)
            {
                total += entry.Weight;
            }
            int roll = total > 0 ? _random.Next(total) : 0;
            foreach (WeightedData entry in list)
            {
                if (roll < entry.Weight)
                {
                    return entry;
                }
                roll -= entry.Weight;
            }
            return null;
        }

        /// <summary>
        /// (equip slot): costs the equip's EnchantMoney and EnchantItemNum of its EnchantItemID
        /// (the tickets) and draws an enchant: one the equip has goes up a level (up to
        /// EnchantLVLimit), a new one takes a free slot (of EnchantNum) at level 1; the answer is
        /// the equip and MiscAck Enchant with the enchant. With every slot taken, the enchant waits
        /// for the player's pick (MiscAck EnchantPick with the enchant).
        /// </summary>
        private void OnEnchant(GameServer.Client client, long[] args, string json)
        {
            Inventory.Bag bag = _server.Items.BagOf(client);
            Inventory.ServerItem equip;
            if (client.Role == null || args == null || args.Length != 1 || !bag.Items.TryGetValue((int)args[0], out equip)
                || equip.Type != ItemType.Equip)
            {
                return;
            }
            EquipData data = EquipData.Data[equip.ItemID];
            if (data.EnchantNum <= 0 || data.EnchantData.DataList.Count == 0)
            {
                Refuse(client, SystemMessageType.CanNotEnchant, "enchant");
                return;
            }
            if (CountOf(bag, data.EnchantItemID) < data.EnchantItemNum)
            {
                Refuse(client, SystemMessageType.EnchantVoucherNotEnough, "enchant");
                return;
            }
            if (_server.Shops.PurseOf(client.Role)[CoinType.GameCoin] < data.EnchantMoney)
            {
                Refuse(client, SystemMessageType.MoneyNotEnough, "enchant");
                return;
            }
            TakeMoney(client, data.EnchantMoney);
            TakeByID(client, bag, data.EnchantItemID, data.EnchantItemNum);
            int enchantID = DrawEnchant(data);
            int[] owned = equip.Enchants.Find(e => e[0] == enchantID);
            if (owned == null && equip.Enchants.Count >= data.EnchantNum)
            {
                _pendingEnchants[client.Role] = new[] { (int)args[0], enchantID };
                client.SendMiscAck(PlayerInfoRPC_MiscAck.EnchantPick, new long[] { enchantID }, null);
                return;
            }
            if (owned == null)
            {
                equip.Enchants.Add(new[] { enchantID, 1 });
            }
            else if (owned[1] < data.EnchantLVLimit)
            {
                owned[1]++;
            }
            Inventory.SendItem(client, bag, (int)args[0]);
            client.SendMiscAck(PlayerInfoRPC_MiscAck.Enchant, new long[] { enchantID }, null);
        }

        /// <summary>
        /// (enchant slot): the waiting enchant replaces the one in that slot at level 1; any other
        /// number (the page sends 10) drops it. The answer is the equip and MiscAck EnchantRepick
        /// with the enchant kept; nothing is answered when no enchant waits.
        /// </summary>
        private void OnEnchantPick(GameServer.Client client, long[] args, string json)
        {
            int[] pending;
            Inventory.ServerItem equip;
            Inventory.Bag bag = _server.Items.BagOf(client);
            if (client.Role == null || args == null || args.Length != 1 || !_pendingEnchants.TryGetValue(client.Role, out pending))
            {
                return;
            }
            _pendingEnchants.Remove(client.Role);
            if (!bag.Items.TryGetValue(pending[0], out equip) || equip.Type != ItemType.Equip)
            {
                return;
            }
            if (args[0] >= 0 && args[0] < equip.Enchants.Count)
            {
                equip.Enchants[(int)args[0]] = new[] { pending[1], 1 };
            }
            Inventory.SendItem(client, bag, pending[0]);
            client.SendMiscAck(PlayerInfoRPC_MiscAck.EnchantRepick, new long[] { pending[1] }, null);
        }

        /// <summary>
        /// (recipe, source slot or -1): a make (-1) takes a recipe of a make group for the role's
        /// class; an evolution one of the source equip's evolution group, with the equip at the
        /// recipe's AccessoryLevel at least. Checked as the page checks them: a free backpack slot,
        /// the Expense, the level, the materials. The money and materials (and an evolved source)
        /// are used up and one product is drawn by its probability; the answer is the new item
        /// (ItemAdd) and ManufacutreUpdate with its slot.
        /// </summary>
        private void OnManufacture(GameServer.Client client, long[] args, string json)
        {
            ManufactureData data;
            if (client.Role == null || args == null || args.Length != 2 || !ManufactureData.Data.TryGetValue((int)args[0], out data))
            {
                return;
            }
            Inventory.Bag bag = _server.Items.BagOf(client);
            Inventory.ServerItem source = null;
            ManufactureData.ManafacutreGroup group = null;
            if (args[1] == -1)
            {
                group = ManufactureData.GetCreateGroupList(client.Role.Career).Find(g => g.DataList.Contains(data));
            }
            else if (bag.Items.TryGetValue((int)args[1], out source) && source.Type == ItemType.Equip)
            {
                group = ManufactureData.GetGroupInstance((int)OBDATEC.ManufactureMethod.Evolution, source.ItemID);
            }
            if (group == null || !group.DataList.Contains(data))
            {
                return;
            }
            if (bag.Items.Count >= bag.Size)
            {
                Refuse(client, SystemMessageType.BackPackNotEnough, "manufacture");
                return;
            }
            if (_server.Shops.PurseOf(client.Role)[CoinType.GameCoin] < data.Expense)
            {
                Refuse(client, SystemMessageType.MoneyNotEnough, "manufacture");
                return;
            }
            if (source != null && source.EnhanceLevel < data.AccessoryLevel)
            {
                Refuse(client, SystemMessageType.AccessoryLevelNotEnough, "manufacture");
                return;
            }
            if (source != null && bag.Worn.ContainsValue((int)args[1]))
            {
                Refuse(client, SystemMessageType.EquipingCanNotBeReforgeMeterial, "manufacture");
                return;
            }
            if (data.MaterialList.Exists(m => CountOf(bag, m.ItemID) < m.ItemNum))
            {
                Refuse(client, SystemMessageType.MeterialNotenough, "manufacture");
                return;
            }
            TakeMoney(client, data.Expense);
            foreach (ManufactureData.BaseItem material in data.MaterialList)
            {
                TakeByID(client, bag, material.ItemID, material.ItemNum);
            }
            if (source != null)
            {
                Inventory.Take(client, bag, (int)args[1], 1);
            }
            List<WeightedData> products = data.ProductList.ConvertAll(p => new WeightedData { Content = p, Weight = p.ProductProbability });
            WeightedData drawn = Draw(products);
            if (drawn == null)
            {
                return;
            }
            ManufactureData.ProductItem product = (ManufactureData.ProductItem)drawn.Content;
            HashSet<int> before = new HashSet<int>(bag.Items.Keys);
            if (!_server.Items.AddItem(client, product.ItemID, product.ItemNum))
            {
                return;
            }
            foreach (KeyValuePair<int, Inventory.ServerItem> slot in bag.Items)
            {
                if (slot.Value.ItemID == product.ItemID && (!before.Contains(slot.Key) || slot.Value.Type != ItemType.Equip))
                {
                    client.SendPlayerRPC(PlayerInfoRPC.ManufacutreUpdate, slot.Key);
                    return;
                }
            }
        }
    }
}
