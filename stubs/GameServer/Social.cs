// Stand-in for the game server's community answers (not part of the game's scripts): friend and
// block lists, player search, profiles and moods, chat delivery and invitations between players.
// The lists and moods are kept in memory by role name; each answer is worked out from the request.
using System;
using System.Collections.Generic;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework;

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

        private Social(GameServer server)
        {
            _server = server;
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
            entry["is_online"] = _server.FindPlaying(role.Name) != null ? 1 : 0;
            entry["flow"] = 1;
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
        /// not block the talker, the talker included.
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
            foreach (GameServer.Client other in new List<GameServer.Client>(_server.Clients))
            {
                if (other.Role != null && other.PlayerEntityID != 0 && !BlocksOf(other.Role.Name).Contains(talker))
                {
                    other.SendPlayerRPC(PlayerInfoRPC.ChatRecv, channel, talker, target ?? string.Empty, text);
                }
            }
        }

        /// <summary>
        /// An invitation reaches the invited player when he is in the game and does not block the
        /// inviter; otherwise the inviter gets the refusal at once (Busy when offline, BlackList
        /// when blocked).
        /// </summary>
        private void OnInvite(GameServer.Client client, object[] args)
        {
            int type = (int)args[0];
            string target = (string)args[1];
            GameServer.Client to = _server.FindPlaying(target);
            if (to == null || BlocksOf(target).Contains(client.Role.Name))
            {
                int reply = (int)(to == null ? InviteReplyType.Busy : InviteReplyType.BlackList);
                client.SendPlayerRPC(PlayerInfoRPC.ReceiveInviteResult, type, target, reply);
                return;
            }
            to.SendPlayerRPC(PlayerInfoRPC.ReceiveInvite, type, client.Role.Name);
        }

        /// <summary>
        /// A yes to a friend invitation makes both players friends; the inviter hears the answer.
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
}
