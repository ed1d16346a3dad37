// Stand-in for the game server (not part of the game's scripts): the player's backpack and worn
// equips, kept in memory per connected client and sent again on each map. It adds items (ItemAdd) on a GM "additem" command or
// when a caller gives them, and answers the client's item calls from their arguments: EquipOperation
// (EquipSlotUpdate), DropItem (ItemRemove, or ItemAdd with the smaller stack), UseItem (one of the
// stack used up) and DecomposeAvatar (the avatar piece broken down: ItemRemove, its exchange points granted).
using System;
using System.Collections.Generic;
using LitJson;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;

namespace GameServerStandIn
{
    public class Inventory
    {
        public const string BackPack = "BackPack";

        /// <summary>
        /// Backpack slots of a new player.
        /// </summary>
        public const int BaggageNum = 50;

        public class ServerItem
        {
            public int ItemID;
            public ItemType Type;
            public int Stack = 1;
            public long GetTime;
            public int EnhanceLevel;
            public int EnhanceExp;
            public int ReforgeNum;
            public List<int[]> Enchants = new List<int[]>();
        }

        public class Bag
        {
            public SortedDictionary<int, ServerItem> Items = new SortedDictionary<int, ServerItem>();

            /// <summary>
            /// The backpack slot worn at each equip position (EquipPosType).
            /// </summary>
            public Dictionary<int, int> Worn = new Dictionary<int, int>();

            /// <summary>
            /// The backpack's slots: BaggageNum, more once the bag's plus is bought (Shops).
            /// </summary>
            public int Size = BaggageNum;
        }

        private readonly Dictionary<GameServer.Client, Bag> _bags = new Dictionary<GameServer.Client, Bag>();

        public static Inventory Register(GameServer server)
        {
            Inventory inventory = new Inventory();
            server.PlayerRPCs[PlayerInfoRPC.SendGMCommand] = inventory.OnGMCommand;
            server.PlayerRPCs[PlayerInfoRPC.EquipOperation] = inventory.OnEquipOperation;
            server.PlayerRPCs[PlayerInfoRPC.DropItem] = inventory.OnDropItem;
            server.PlayerRPCs[PlayerInfoRPC.UseItem] = inventory.OnUseItem;
            server.PlayerRPCs[PlayerInfoRPC.DecomposeAvatar] = (client, args) => inventory.OnDecomposeAvatar(server, client, args);
            server.PlayerAssured += client => client.SendPlayerRPC(PlayerInfoRPC.BaggageNum, inventory.BagOf(client).Size);
            server.PlayerAssured += inventory.SendBag;
            return inventory;
        }

        /// <summary>
        /// On each map the client's backpack and worn equips start empty: every item is sent again
        /// (ItemAdd), then each worn equip (EquipSlotUpdate, which marks the item worn on the client).
        /// </summary>
        private void SendBag(GameServer.Client client)
        {
            Bag bag = BagOf(client);
            foreach (int pos in bag.Items.Keys)
            {
                SendItem(client, new Bag { Items = bag.Items }, pos);
            }
            foreach (KeyValuePair<int, int> slot in bag.Worn)
            {
                client.SendPlayerRPC(PlayerInfoRPC.EquipSlotUpdate, ((EquipPosType)slot.Key).ToString(), slot.Value);
            }
        }

        public Bag BagOf(GameServer.Client client)
        {
            Bag bag;
            if (!_bags.TryGetValue(client, out bag))
            {
                bag = new Bag();
                _bags[client] = bag;
            }
            return bag;
        }

        /// <summary>
        /// Gives the player num of the item: a stackable item joins its stack, an equip takes a
        /// free slot each (with its table's initial enchant, if any). The slot is sent with ItemAdd.
        /// False when the ID is in no item table or the backpack is full.
        /// </summary>
        public bool AddItem(GameServer.Client client, int itemID, int num)
        {
            ItemType type;
            if (!TypeOf(itemID, out type) || num < 1)
            {
                return false;
            }
            Bag bag = BagOf(client);
            int count = type == ItemType.Equip || type == ItemType.Avatar ? num : 1;
            for (int i = 0; i < count; i++)
            {
                int pos = -1;
                if (count == 1 && type != ItemType.Equip && type != ItemType.Avatar)
                {
                    foreach (KeyValuePair<int, ServerItem> slot in bag.Items)
                    {
                        if (slot.Value.ItemID == itemID)
                        {
                            pos = slot.Key;
                            slot.Value.Stack += num;
                            break;
                        }
                    }
                }
                if (pos == -1)
                {
                    pos = FreeSlot(bag);
                    if (pos == -1)
                    {
                        return false;
                    }
                    bag.Items[pos] = new ServerItem { ItemID = itemID, Type = type, Stack = count == 1 ? num : 1, GetTime = DateTime.Now.ToBinary() };
                    if (type == ItemType.Equip && EquipData.Data[itemID].EnchantInitID != 0)
                    {
                        bag.Items[pos].Enchants.Add(new[] { EquipData.Data[itemID].EnchantInitID, EquipData.Data[itemID].EnchantInitLV });
                    }
                }
                SendItem(client, bag, pos);
            }
            return true;
        }

        /// <summary>
        /// "additem itemID [num]".
        /// </summary>
        private void OnGMCommand(GameServer.Client client, object[] args)
        {
            string[] words = args.Length > 0 && args[0] is string ? ((string)args[0]).Split(' ') : new string[0];
            int itemID, num = 1;
            if (words.Length >= 2 && words[0] == "additem" && int.TryParse(words[1], out itemID)
                && (words.Length < 3 || int.TryParse(words[2], out num)))
            {
                if (!AddItem(client, itemID, num))
                {
                    Debug.LogWarning("[GameServer] additem " + itemID + ": not an item, or the backpack is full");
                }
                return;
            }
            Debug.LogWarning("[GameServer] no answer to GM command " + (args.Length > 0 ? args[0] : null));
        }

        /// <summary>
        /// (operation, equip position, backpack slot): On wears the equip at its own position
        /// (replacing what was worn there), Off takes it off. Anything else changes nothing.
        /// </summary>
        private void OnEquipOperation(GameServer.Client client, object[] args)
        {
            Bag bag = BagOf(client);
            ServerItem item;
            if (args.Length != 3 || !(args[0] is int) || !(args[1] is int) || !(args[2] is int)
                || !bag.Items.TryGetValue((int)args[2], out item) || item.Type != ItemType.Equip)
            {
                Debug.LogWarning("[GameServer] EquipOperation: no equip in that slot");
                return;
            }
            int operation = (int)args[0], equipPos = (int)args[1], itemPos = (int)args[2];
            if (EquipData.Data[item.ItemID].EquipPos != equipPos || !Enum.IsDefined(typeof(EquipPosType), equipPos))
            {
                Debug.LogWarning("[GameServer] EquipOperation: item " + item.ItemID + " is not worn at position " + equipPos);
                return;
            }
            int worn;
            bool isWorn = bag.Worn.TryGetValue(equipPos, out worn) && worn == itemPos;
            if (operation == (int)EquipOperation.On && !isWorn)
            {
                bag.Worn[equipPos] = itemPos;
            }
            else if (operation == (int)EquipOperation.Off && isWorn)
            {
                bag.Worn.Remove(equipPos);
                itemPos = -1;
            }
            else
            {
                Debug.LogWarning("[GameServer] EquipOperation " + operation + ": nothing to change");
                return;
            }
            client.SendPlayerRPC(PlayerInfoRPC.EquipSlotUpdate, ((EquipPosType)equipPos).ToString(), itemPos);
        }

        /// <summary>
        /// (container, slot, number): drops that many of the stack (0, or the whole stack or more,
        /// drops the item). A worn equip is not dropped.
        /// </summary>
        private void OnDropItem(GameServer.Client client, object[] args)
        {
            Bag bag = BagOf(client);
            ServerItem item;
            if (args.Length != 3 || (args[0] as string) != BackPack || !(args[1] is int) || !(args[2] is int)
                || !bag.Items.TryGetValue((int)args[1], out item))
            {
                Debug.LogWarning("[GameServer] DropItem: no item in that slot");
                return;
            }
            int pos = (int)args[1], dropNum = (int)args[2];
            if (bag.Worn.ContainsValue(pos))
            {
                Debug.LogWarning("[GameServer] DropItem: the equip is worn");
                return;
            }
            Take(client, bag, pos, dropNum == 0 ? item.Stack : dropNum);
        }

        /// <summary>
        /// (container, slot): breaks down the avatar piece there, if its table gives it a
        /// DecomposeNum and no avatar position wears it.
        /// </summary>
        private void OnDecomposeAvatar(GameServer server, GameServer.Client client, object[] args)
        {
            Bag bag = BagOf(client);
            ServerItem item;
            if (args.Length != 2 || (args[0] as string) != BackPack || !(args[1] is int)
                || !bag.Items.TryGetValue((int)args[1], out item) || item.Type != ItemType.Avatar
                || !AvatarGroupData.Data[item.ItemID].IsDecompose || server.Status.AvatarsOf(client.Role).ContainsValue((int)args[1]))
            {
                Debug.LogWarning("[GameServer] DecomposeAvatar: no avatar piece to break down in that slot");
                return;
            }
            Take(client, bag, (int)args[1], 1);
            int gender = AvatarGroupData.GetAvatarGender(item.ItemID);
            server.Shops.Grant(client.Role, PlayerAccumulatePropBase.CoinType.Exchange,
                AvatarGroupData.GetAvatarDataByGender(item.ItemID, gender == 2 ? client.Role.Gender : gender).DecomposeNum);
        }

        /// <summary>
        /// (slot, item ID, face direction, JSON, is a skill): uses one of the first stack of the
        /// usable item. Skill uses are not items.
        /// </summary>
        private void OnUseItem(GameServer.Client client, object[] args)
        {
            if (args.Length != 5 || !(args[1] is int) || !(args[4] is bool) || (bool)args[4])
            {
                return;
            }
            Bag bag = BagOf(client);
            foreach (KeyValuePair<int, ServerItem> slot in bag.Items)
            {
                if (slot.Value.ItemID == (int)args[1] && slot.Value.Type == ItemType.UsableItem)
                {
                    Take(client, bag, slot.Key, 1);
                    return;
                }
            }
            Debug.LogWarning("[GameServer] UseItem: the player has no item " + args[1]);
        }

        internal static void Take(GameServer.Client client, Bag bag, int pos, int num)
        {
            ServerItem item = bag.Items[pos];
            if (num >= item.Stack)
            {
                bag.Items.Remove(pos);
                client.SendPlayerRPC(PlayerInfoRPC.ItemRemove, BackPack, pos);
                return;
            }
            item.Stack -= num;
            SendItem(client, bag, pos);
        }

        internal static void SendItem(GameServer.Client client, Bag bag, int pos)
        {
            client.SendPlayerRPC(PlayerInfoRPC.ItemAdd, BackPack, pos, Encode(bag, pos));
        }

        /// <summary>
        /// The item in the JSON form ItemCodec reads.
        /// </summary>
        private static string Encode(Bag bag, int pos)
        {
            ServerItem item = bag.Items[pos];
            JsonData json = new JsonData();
            json["Type"] = (int)item.Type;
            json["ItemID"] = item.ItemID;
            json["GetTime"] = item.GetTime;
            json["Bind"] = false;
            if (item.Type == ItemType.Equip || item.Type == ItemType.Avatar)
            {
                JsonData worn = new JsonData();
                worn.SetJsonType(JsonType.Array);
                foreach (KeyValuePair<int, int> slot in bag.Worn)
                {
                    if (slot.Value == pos)
                    {
                        worn.Add(((EquipPosType)slot.Key).ToString());
                    }
                }
                json["EquipingPos"] = worn;
                json["EnhanceLevel"] = item.EnhanceLevel;
                json["EnhanceExp"] = item.EnhanceExp;
                json["ReforgeNum"] = item.ReforgeNum;
                json["Enchants"] = JsonMapper.ToObject(JsonMapper.ToJson(item.Enchants));
            }
            else
            {
                json["Stack"] = item.Stack;
            }
            return json.ToJson();
        }

        private static bool TypeOf(int itemID, out ItemType type)
        {
            if (EquipData.Data.ContainsKey(itemID))
            {
                type = ItemType.Equip;
            }
            else if (UsableItemData.Data.ContainsKey(itemID))
            {
                type = ItemType.UsableItem;
            }
            else if (UnUsableItemData.Data.ContainsKey(itemID))
            {
                type = ItemType.UnUsableItem;
            }
            else if (AvatarGroupData.Data.ContainsKey(itemID))
            {
                type = ItemType.Avatar;
            }
            else
            {
                type = default(ItemType);
                return false;
            }
            return true;
        }

        private static int FreeSlot(Bag bag)
        {
            for (int pos = 0; pos < bag.Size; pos++)
            {
                if (!bag.Items.ContainsKey(pos))
                {
                    return pos;
                }
            }
            return -1;
        }
    }
}
