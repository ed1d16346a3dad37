// Stand-in for the game server's community answers (not part of the game's scripts): friend and
// block lists, player search, profiles and moods, chat delivery, invitations between players and
// trades. The lists and moods are kept in memory by role name; each answer is worked out from the
// request.
using System;
using System.Collections.Generic;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework;
using CoinType = OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        /// <summary>
        /// The community side (Social.cs).
        /// </summary>
        public readonly Social Social;

        /// <summary>
        /// The classes (Guild.cs).
        /// </summary>
        public readonly Guild Guild;

        public IEnumerable<Client> Clients
        {
            get { return _clients.Values; }
        }

        /// <summary>
        /// The role of that name in any account, null when there is none.
        /// </summary>
        public WBAvatarData FindRole(string name)
        {
            foreach (Account account in _accounts.Values)
            {
                WBAvatarData role = account.Roles.Find(r => r.Name == name);
                if (role != null)
                {
                    return role;
                }
            }
            return null;
        }

        /// <summary>
        /// The client playing the role of that name, null when it is not in the game.
        /// </summary>
        public Client FindPlaying(string roleName)
        {
            foreach (Client client in _clients.Values)
            {
                if (client.Role != null && client.PlayerEntityID != 0 && client.Role.Name == roleName)
                {
                    return client;
                }
            }
            return null;
        }
    }

    public class Social
    {
        private readonly GameServer _server;
        private readonly Dictionary<string, List<string>> _friends = new Dictionary<string, List<string>>();
        private readonly Dictionary<string, List<string>> _blocks = new Dictionary<string, List<string>>();
        private readonly Dictionary<string, string> _moods = new Dictionary<string, string>();
        private readonly Trade _trade;

        private Social(GameServer server)
        {
            _server = server;
            _trade = new Trade(server);
        }

        public static Social Register(GameServer server)
        {
            Social social = new Social(server);
            server.PlayerRPCs[PlayerInfoRPC.GetAllFriendList] = (c, a) => social.SendLists(c);
            server.PlayerRPCs[PlayerInfoRPC.SearchPeople] = social.OnSearch;
            server.PlayerRPCs[PlayerInfoRPC.PeopleViewFromClinet] = social.OnPeopleView;
            server.PlayerRPCs[PlayerInfoRPC.GetMood] = social.OnGetMood;
            server.PlayerRPCs[PlayerInfoRPC.ChatCmd] = social.OnChat;
            server.PlayerRPCs[PlayerInfoRPC.InviteCmd] = social.OnInvite;
            server.PlayerRPCs[PlayerInfoRPC.ReplyCmd] = social.OnReply;
            server.PlayerRPCs[PlayerInfoRPC.BlackListAdd] = (c, a) => social.Change(c, social._blocks, (string)a[0], true);
            server.PlayerRPCs[PlayerInfoRPC.BlackListClient] = (c, a) => social.Change(c, social._blocks, (string)a[0], false);
            server.PlayerRPCs[PlayerInfoRPC.FriendListClient] = social.OnRemoveFriend;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.EditMoodMsg] = social.OnEditMood;
            social._trade.Register();
            return social;
        }

        public List<string> FriendsOf(string roleName)
        {
            return ListOf(_friends, roleName);
        }

        public List<string> BlocksOf(string roleName)
        {
            return ListOf(_blocks, roleName);
        }

        public string MoodOf(string roleName)
        {
            string mood;
            return _moods.TryGetValue(roleName, out mood) ? mood : string.Empty;
        }

        private static List<string> ListOf(Dictionary<string, List<string>> lists, string roleName)
        {
            List<string> list;
            if (!lists.TryGetValue(roleName, out list))
            {
                list = new List<string>();
                lists[roleName] = list;
            }
            return list;
        }

        /// <summary>
        /// A player as the client reads him (FriendData's keys).
        /// </summary>
        public Dictionary<string, object> Entry(WBAvatarData role)
        {
            Dictionary<string, object> entry = new Dictionary<string, object>();
            entry["role_name"] = role.Name;
            entry["role_level"] = role.LV;
            entry["role_career"] = role.Career;
            entry["guild_name"] = string.Empty;
            entry["mood_msg"] = MoodOf(role.Name);
            GameServer.Client playing = _server.FindPlaying(role.Name);
            entry["is_online"] = playing != null ? 1 : 0;
            entry["flow"] = playing != null ? playing.Channel : 0;
            entry["last_quit"] = DateTime.Now.ToBinary();
            return entry;
        }

        private string ListData(List<string> names)
        {
            List<object> list = new List<object>();
            foreach (string name in names)
            {
                WBAvatarData role = _server.FindRole(name);
                if (role != null)
                {
                    list.Add(Entry(role));
                }
            }
            return NormalListCodec.Encode(list);
        }

        private void SendLists(GameServer.Client client)
        {
            client.SendPlayerRPC(PlayerInfoRPC.FriendList, ListData(FriendsOf(client.Role.Name)));
            client.SendPlayerRPC(PlayerInfoRPC.BlackList, ListData(BlocksOf(client.Role.Name)));
        }

        /// <summary>
        /// The player of that name (not the asker himself), or an empty answer.
        /// </summary>
        private void OnSearch(GameServer.Client client, object[] args)
        {
            string name = args.Length > 0 ? args[0] as string : null;
            WBAvatarData role = string.IsNullOrEmpty(name) || name == client.Role.Name ? null : _server.FindRole(name);
            client.SendPlayerRPC(PlayerInfoRPC.View, role == null ? string.Empty : NormalDictCodec.Encode(Entry(role)));
        }

        /// <summary>
        /// The profile the ID card shows: the player's entry with his looks, his misc data nested
        /// as encoded text. An unknown name gets no answer.
        /// </summary>
        private void OnPeopleView(GameServer.Client client, object[] args)
        {
            WBAvatarData role = _server.FindRole(args.Length > 0 ? args[0] as string : null);
            if (role == null)
            {
                return;
            }
            Dictionary<string, object> view = Entry(role);
            view["role_gender"] = role.Gender;
            view["role_weapon"] = role.Weapon;
            view["role_face_style"] = role.FaceStyle;
            view["role_skin_color"] = role.SkinColor;
            view["role_skin_intensity"] = role.SkinIntensity;
            view["role_hair_style"] = role.HairStyle;
            view["role_hair_color_r"] = role.HairColorR;
            view["role_hair_color_g"] = role.HairColorG;
            view["role_hair_color_b"] = role.HairColorB;
            view["role_order"] = role.Order;
            Dictionary<string, object> misc = new Dictionary<string, object>();
            misc["mood_msg"] = MoodOf(role.Name);
            misc["role_tutorial_state"] = role.TutorialState;
            misc["avatar_parts"] = role.AvatarPartsData ?? string.Empty;
            view["miscel_data"] = NormalDictCodec.Encode(misc);
            client.SendPlayerRPC(PlayerInfoRPC.PeopleViewFromServer, NormalDictCodec.Encode(view));
        }

        private void OnGetMood(GameServer.Client client, object[] args)
        {
            string name = args.Length > 0 ? args[0] as string : null;
            if (name != null && _server.FindRole(name) != null)
            {
                client.SendPlayerRPC(PlayerInfoRPC.MoodUpdate, name, MoodOf(name));
            }
        }

        private void OnEditMood(GameServer.Client client, long[] args, string mood)
        {
            _moods[client.Role.Name] = mood ?? string.Empty;
            client.SendPlayerRPC(PlayerInfoRPC.MoodUpdate, client.Role.Name, MoodOf(client.Role.Name));
        }

        /// <summary>
        /// A whisper (the SecretFrom channel, with a target) goes to the target on SecretTo and back
        /// to the talker on SecretFrom; a target who is offline or blocks the talker gets nothing,
        /// nor does the talker. Any other line goes to everyone in the game who does
        /// not block the talker, the talker included (a class line, Clan or the class notice on
        /// GM4, only to the talker's class); an emote (the Face channel, the emote's ID as
        /// text) also plays on the talker's actor (ActorInfoRPC.Emotion).
        /// </summary>
        private void OnChat(GameServer.Client client, object[] args)
        {
            byte channel = (byte)args[0];
            string text = (string)args[1];
            string target = args.Length > 2 ? args[2] as string : null;
            string talker = client.Role.Name;
            if (channel == (byte)ChatChannel.SecretFrom || channel == (byte)ChatChannel.SecretTo)
            {
                GameServer.Client to = _server.FindPlaying(target);
                if (to == null || BlocksOf(target).Contains(talker))
                {
                    return;
                }
                to.SendPlayerRPC(PlayerInfoRPC.ChatRecv, (byte)ChatChannel.SecretTo, talker, target, text);
                client.SendPlayerRPC(PlayerInfoRPC.ChatRecv, (byte)ChatChannel.SecretFrom, talker, target, text);
                return;
            }
            string talkersClass = _server.Guild.ClassOf(talker);
            bool toClass = channel == (byte)ChatChannel.Clan || channel == (byte)ChatChannel.GM4;
            foreach (GameServer.Client other in new List<GameServer.Client>(_server.Clients))
            {
                if (other.Role != null && other.PlayerEntityID != 0 && !BlocksOf(other.Role.Name).Contains(talker)
                    && (!toClass || (talkersClass != null && _server.Guild.ClassOf(other.Role.Name) == talkersClass)))
                {
                    other.SendPlayerRPC(PlayerInfoRPC.ChatRecv, channel, talker, target ?? string.Empty, text);
                    if (channel == (byte)ChatChannel.Face)
                    {
                        other.SendEntityRPC(client.ActorEntityID, (byte)ActorInfoRPC.Emotion, text);
                    }
                }
            }
        }

        /// <summary>
        /// An invitation reaches the invited player when he is in the game and does not block the
        /// inviter; otherwise the inviter gets the refusal at once (Busy when offline or, for a
        /// trade, when either is trading already; BlackList when blocked). A trade needs both
        /// players at Trade.NeedLevel: else the inviter is told so by a system message.
        /// </summary>
        private void OnInvite(GameServer.Client client, object[] args)
        {
            int type = (int)args[0];
            string target = (string)args[1];
            GameServer.Client to = _server.FindPlaying(target);
            if (type == (int)InviteType.Trade && to != null && (client.Role.LV < Trade.NeedLevel || to.Role.LV < Trade.NeedLevel))
            {
                SystemMessageType message = client.Role.LV < Trade.NeedLevel ? SystemMessageType.TransactionActionNeedLevelNotEnough : SystemMessageType.TraderLevelNotEnough;
                client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)message);
                return;
            }
            if (to == null || BlocksOf(target).Contains(client.Role.Name)
                || (type == (int)InviteType.Trade && (_trade.IsTrading(client.Role.Name) || _trade.IsTrading(target))))
            {
                int reply = (int)(to == null || !BlocksOf(target).Contains(client.Role.Name) ? InviteReplyType.Busy : InviteReplyType.BlackList);
                client.SendPlayerRPC(PlayerInfoRPC.ReceiveInviteResult, type, target, reply);
                return;
            }
            to.SendPlayerRPC(PlayerInfoRPC.ReceiveInvite, type, client.Role.Name);
        }

        /// <summary>
        /// A yes to a friend invitation makes both players friends, a yes to a trade opens the
        /// trade between them; the inviter hears the answer.
        /// </summary>
        private void OnReply(GameServer.Client client, object[] args)
        {
            int type = (int)args[0];
            string inviter = (string)args[1];
            int reply = (int)args[2];
            string replier = client.Role.Name;
            if (type == (int)InviteType.Friend && reply == (int)InviteReplyType.Yes && _server.FindRole(inviter) != null)
            {
                if (!FriendsOf(inviter).Contains(replier))
                {
                    FriendsOf(inviter).Add(replier);
                }
                if (!FriendsOf(replier).Contains(inviter))
                {
                    FriendsOf(replier).Add(inviter);
                }
                SendLists(client);
            }
            GameServer.Client to = _server.FindPlaying(inviter);
            if (to != null)
            {
                to.SendPlayerRPC(PlayerInfoRPC.ReceiveInviteResult, type, replier, reply);
                if (type == (int)InviteType.Trade && reply == (int)InviteReplyType.Yes)
                {
                    _trade.Open(to, client);
                }
            }
        }

        private void OnRemoveFriend(GameServer.Client client, object[] args)
        {
            string name = (string)args[0];
            FriendsOf(name).Remove(client.Role.Name);
            Change(client, _friends, name, false);
        }

        /// <summary>
        /// Adds a known player to, or takes him off, one of the asker's lists, then sends the
        /// lists again. Blocking a friend ends the friendship.
        /// </summary>
        private void Change(GameServer.Client client, Dictionary<string, List<string>> lists, string name, bool add)
        {
            List<string> list = ListOf(lists, client.Role.Name);
            if (add && name != client.Role.Name && _server.FindRole(name) != null && !list.Contains(name))
            {
                list.Add(name);
                if (lists == _blocks)
                {
                    FriendsOf(client.Role.Name).Remove(name);
                    FriendsOf(name).Remove(client.Role.Name);
                }
            }
            else if (!add)
            {
                list.Remove(name);
            }
            SendLists(client);
        }
    }

    /// <summary>
    /// Trades between two players in the game, kept by role name. Each side offers up to
    /// MaxItems backpack items and an amount of money; any change to an offer lifts both locks.
    /// When both have locked (TradeSubmit) and both confirmed (TradeConfirm), the offers change
    /// hands if the items and the money are still there and each backpack has room; else both are
    /// told why and their locks are lifted. Sides are as the receiver sees them
    /// (UITransactionPlayerDataType: 0 the receiver himself, 1 his trader).
    /// </summary>
    public class Trade
    {
        /// <summary>
        /// The level both players need (UITransactionHelper's check on the inviter).
        /// </summary>
        public const int NeedLevel = 10;
        public const int MaxItems = 6;
        private const int Self = 0;
        private const int Trader = 1;

        private class Offer
        {
            public string Name;
            public Offer Other;
            /// <summary>
            /// (item ID, backpack slot, number) each, as UITranCenterController sends them.
            /// </summary>
            public long[] Items = new long[0];
            public int Money;
            public bool Locked;
            public bool Confirmed;
        }

        private readonly GameServer _server;
        private readonly Dictionary<string, Offer> _offers = new Dictionary<string, Offer>();

        public Trade(GameServer server)
        {
            _server = server;
        }

        public void Register()
        {
            _server.MiscCmds[PlayerInfoRPC_MiscCmd.TradeUpdate] = OnUpdate;
            _server.MiscCmds[PlayerInfoRPC_MiscCmd.TradeMoneyUpdate] = OnMoneyUpdate;
            _server.MiscCmds[PlayerInfoRPC_MiscCmd.TradeCancel] = (c, a, trader) => OnCancel(c, trader);
            _server.PlayerRPCs[PlayerInfoRPC.TradeSubmit] = (c, a) => OnSubmit(c, (bool)a[0], (string)a[1]);
            _server.PlayerRPCs[PlayerInfoRPC.TradeConfirm] = (c, a) => OnConfirm(c, (string)a[0]);
        }

        public bool IsTrading(string roleName)
        {
            return _offers.ContainsKey(roleName);
        }

        /// <summary>
        /// Opens the trade: each side's trade page opens on the other's name (MiscAck TradeOpenMenu).
        /// </summary>
        public void Open(GameServer.Client inviter, GameServer.Client replier)
        {
            if (IsTrading(inviter.Role.Name) || IsTrading(replier.Role.Name))
            {
                return;
            }
            Offer a = new Offer { Name = inviter.Role.Name };
            Offer b = new Offer { Name = replier.Role.Name, Other = a };
            a.Other = b;
            _offers[a.Name] = a;
            _offers[b.Name] = b;
            inviter.SendMiscAck(PlayerInfoRPC_MiscAck.TradeOpenMenu, null, b.Name);
            replier.SendMiscAck(PlayerInfoRPC_MiscAck.TradeOpenMenu, null, a.Name);
        }

        /// <summary>
        /// The asker's offer in his trade with traderName; null (and the trade ended, the one
        /// still here told) when there is none or the trader has left the game.
        /// </summary>
        private Offer OfferOf(GameServer.Client client, string traderName)
        {
            Offer offer;
            if (!_offers.TryGetValue(client.Role.Name, out offer) || offer.Other.Name != traderName)
            {
                return null;
            }
            if (_server.FindPlaying(traderName) == null)
            {
                End(offer);
                client.SendMiscAck(PlayerInfoRPC_MiscAck.TradeCancel, new long[] { 1 }, null);
                return null;
            }
            return offer;
        }

        private void End(Offer offer)
        {
            _offers.Remove(offer.Name);
            _offers.Remove(offer.Other.Name);
        }

        private GameServer.Client ClientOf(Offer offer)
        {
            return _server.FindPlaying(offer.Name);
        }

        /// <summary>
        /// An offer changed: both locks and confirmations are lifted (TradeSubmitCancel to both).
        /// </summary>
        private void Unlock(Offer offer)
        {
            if (offer.Locked || offer.Other.Locked)
            {
                LiftLocks(offer);
            }
        }

        private void LiftLocks(Offer offer)
        {
            foreach (Offer side in new[] { offer, offer.Other })
            {
                side.Locked = side.Confirmed = false;
                ClientOf(side).SendMiscAck(PlayerInfoRPC_MiscAck.TradeSubmitCancel, new long[] { 0, Self }, null);
            }
        }

        /// <summary>
        /// The items offered: each must be in the asker's backpack at that slot, with that ID and
        /// at least that number, not worn, each slot once, at most MaxItems. Else the offer stays
        /// as it was and the asker hears TradeListNotHaveItem.
        /// </summary>
        private void OnUpdate(GameServer.Client client, long[] items, string traderName)
        {
            Offer offer = OfferOf(client, traderName);
            if (offer == null)
            {
                return;
            }
            if (!HasItems(client, items))
            {
                client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)SystemMessageType.TradeListNotHaveItem);
                return;
            }
            offer.Items = items;
            Unlock(offer);
            int[] ids = new int[items.Length / 3];
            int[] numbers = new int[items.Length / 3];
            for (int i = 0; i < ids.Length; i++)
            {
                ids[i] = (int)items[i * 3];
                numbers[i] = (int)items[i * 3 + 2];
            }
            client.SendPlayerRPC(PlayerInfoRPC.SendTradeUpdate, Self, ids, numbers);
            ClientOf(offer.Other).SendPlayerRPC(PlayerInfoRPC.SendTradeUpdate, Trader, ids, numbers);
        }

        private bool HasItems(GameServer.Client client, long[] items)
        {
            if (items == null || items.Length % 3 != 0 || items.Length / 3 > MaxItems)
            {
                return false;
            }
            Inventory.Bag bag = _server.Items.BagOf(client);
            HashSet<int> slots = new HashSet<int>();
            for (int i = 0; i < items.Length; i += 3)
            {
                Inventory.ServerItem item;
                int pos = (int)items[i + 1];
                if (!bag.Items.TryGetValue(pos, out item) || item.ItemID != items[i] || items[i + 2] < 1
                    || items[i + 2] > item.Stack || bag.Worn.ContainsValue(pos) || !slots.Add(pos))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The money offered, cut to what the asker has and to the table's MaxTradeZeny; both
        /// sides see the amount (MiscAck TradeMoneyUpdate: amount, side).
        /// </summary>
        private void OnMoneyUpdate(GameServer.Client client, long[] args, string traderName)
        {
            Offer offer = OfferOf(client, traderName);
            if (offer == null || args == null || args.Length < 1)
            {
                return;
            }
            long money = Math.Max(0, Math.Min(args[0], Math.Min(_server.Shops.PurseOf(client.Role)[CoinType.GameCoin],
                BaseData<string, Constant>.Data["MaxTradeZeny"].Value01)));
            offer.Money = (int)money;
            Unlock(offer);
            client.SendMiscAck(PlayerInfoRPC_MiscAck.TradeMoneyUpdate, new long[] { money, Self }, null);
            ClientOf(offer.Other).SendMiscAck(PlayerInfoRPC_MiscAck.TradeMoneyUpdate, new long[] { money, Trader }, null);
        }

        /// <summary>
        /// A lock (isSubmit) is shown to both (MiscAck TraderOnSubmit: 1, side); lifting it lifts
        /// both.
        /// </summary>
        private void OnSubmit(GameServer.Client client, bool isSubmit, string traderName)
        {
            Offer offer = OfferOf(client, traderName);
            if (offer == null)
            {
                return;
            }
            if (!isSubmit)
            {
                LiftLocks(offer);
                return;
            }
            offer.Locked = true;
            client.SendMiscAck(PlayerInfoRPC_MiscAck.TraderOnSubmit, new long[] { 1, Self }, null);
            ClientOf(offer.Other).SendMiscAck(PlayerInfoRPC_MiscAck.TraderOnSubmit, new long[] { 1, Trader }, null);
        }

        /// <summary>
        /// A confirmation counts once both have locked (the asker hears TraderOnConfirm); the
        /// second one makes the exchange.
        /// </summary>
        private void OnConfirm(GameServer.Client client, string traderName)
        {
            Offer offer = OfferOf(client, traderName);
            if (offer == null || !offer.Locked || !offer.Other.Locked)
            {
                return;
            }
            offer.Confirmed = true;
            client.SendMiscAck(PlayerInfoRPC_MiscAck.TraderOnConfirm, new long[] { Self }, null);
            if (offer.Other.Confirmed)
            {
                Exchange(offer);
            }
        }

        /// <summary>
        /// The closing side's page closes by itself; the other hears TradeCancel (1: cancelled by
        /// the trader).
        /// </summary>
        private void OnCancel(GameServer.Client client, string traderName)
        {
            Offer offer;
            if (!_offers.TryGetValue(client.Role.Name, out offer) || offer.Other.Name != traderName)
            {
                return;
            }
            End(offer);
            GameServer.Client other = ClientOf(offer.Other);
            if (other != null)
            {
                other.SendMiscAck(PlayerInfoRPC_MiscAck.TradeCancel, new long[] { 1 }, null);
            }
        }

        private int FreeSlots(GameServer.Client client)
        {
            return _server.Items.BagOf(client).Size - _server.Items.BagOf(client).Items.Count;
        }

        private void Exchange(Offer offer)
        {
            GameServer.Client a = ClientOf(offer), b = ClientOf(offer.Other);
            SystemMessageType refusal = 0;
            if (!HasItems(a, offer.Items) || !HasItems(b, offer.Other.Items)
                || _server.Shops.PurseOf(a.Role)[CoinType.GameCoin] < offer.Money
                || _server.Shops.PurseOf(b.Role)[CoinType.GameCoin] < offer.Other.Money)
            {
                refusal = SystemMessageType.TradeListNotHaveItem;
            }
            else if (FreeSlots(b) < offer.Items.Length / 3 || FreeSlots(a) < offer.Other.Items.Length / 3)
            {
                refusal = SystemMessageType.TraderBackpackNotEnough;
            }
            if (refusal != 0)
            {
                offer.Confirmed = offer.Other.Confirmed = false;
                offer.Locked = offer.Other.Locked = false;
                a.SendPlayerRPC(PlayerInfoRPC.TradeConfirmResult, false, (int)refusal);
                b.SendPlayerRPC(PlayerInfoRPC.TradeConfirmResult, false, (int)refusal);
                return;
            }
            End(offer);
            Give(a, b, offer);
            Give(b, a, offer.Other);
            a.SendPlayerRPC(PlayerInfoRPC.TradeConfirmResult, true, 0);
            b.SendPlayerRPC(PlayerInfoRPC.TradeConfirmResult, true, 0);
        }

        /// <summary>
        /// Moves the offer from the giver to the taker: each item leaves the giver's slot and
        /// joins the taker's backpack, the money his purse (both told their new amount).
        /// </summary>
        private void Give(GameServer.Client giver, GameServer.Client taker, Offer offer)
        {
            Inventory.Bag bag = _server.Items.BagOf(giver);
            for (int i = 0; i < offer.Items.Length; i += 3)
            {
                Inventory.Take(giver, bag, (int)offer.Items[i + 1], (int)offer.Items[i + 2]);
                _server.Items.AddItem(taker, (int)offer.Items[i], (int)offer.Items[i + 2]);
            }
            if (offer.Money > 0)
            {
                _server.Shops.PurseOf(giver.Role)[CoinType.GameCoin] -= offer.Money;
                _server.Shops.PurseOf(taker.Role)[CoinType.GameCoin] += offer.Money;
                giver.SendPlayerRPC(PlayerInfoRPC.PropMiscUpdate, (int)CoinType.GameCoin, _server.Shops.PurseOf(giver.Role)[CoinType.GameCoin]);
                taker.SendPlayerRPC(PlayerInfoRPC.PropMiscUpdate, (int)CoinType.GameCoin, _server.Shops.PurseOf(taker.Role)[CoinType.GameCoin]);
            }
        }
    }
}
