// Stand-in for the game server's classes ("guilds", not part of the game's scripts): creating one
// (for the table's SquardCost in money), the list of classes to apply to, applying (joined at once
// or kept for the leader), leaving and kicking, the description, top message and board, and the
// class's data as the client decodes it (Protocol.GuildData). Kept in memory by class name; each
// answer is worked out from the request and the class's state.
using System;
using System.Collections.Generic;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using Protocol;
using Zenlebex.Framework;
using CoinType = OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType;

namespace GameServerStandIn
{
    public class Guild
    {
        /// <summary>
        /// Members a class takes at most.
        /// </summary>
        public const int MaxMembers = 30;

        /// <summary>
        /// Longest class name, in characters.
        /// </summary>
        public const int MaxNameLength = 12;

        private class ClassData
        {
            public long UID;
            public string Name;
            public string Remark = string.Empty;
            public string TopMessage = string.Empty;
            public GuildApplySetting JoinSet = GuildApplySetting.NeedApply;
            public readonly Dictionary<string, GuildPosition> Members = new Dictionary<string, GuildPosition>();
            public readonly List<string> Appliers = new List<string>();
            /// <summary>
            /// When each member joined (DateTime binary).
            /// </summary>
            public readonly Dictionary<string, long> JoinTimes = new Dictionary<string, long>();
            public int RP;
            /// <summary>
            /// When the class was made (DateTime binary).
            /// </summary>
            public readonly long RegTime = DateTime.Now.ToBinary();
            /// <summary>
            /// The message board, oldest first (role_name, message).
            /// </summary>
            public readonly List<Dictionary<string, object>> Board = new List<Dictionary<string, object>>();
        }

        /// <summary>
        /// Posts a class's board keeps (the oldest go first).
        /// </summary>
        public const int MaxBoardPosts = 50;

        /// <summary>
        /// Adds RP to the role's class (what the class's members gather in raids).
        /// </summary>
        public void AddRP(string roleName, int rp)
        {
            ClassData data;
            if (_classOf.TryGetValue(roleName, out data))
            {
                data.RP += rp;
            }
        }

        private static bool IsClassBoard(long[] args)
        {
            return args.Length > 0 && (args[0] == (long)BillBoardType.BillboardGuildRP || args[0] == (long)BillBoardType.NewBillboardGuildRP);
        }

        /// <summary>
        /// The classes by RP, most first (then by name), each with its rank from 1 and the share of
        /// classes up to it (percent, 0 to 1, as BillboardModel reads it).
        /// </summary>
        private List<Dictionary<string, object>> ClassRanking()
        {
            List<ClassData> classes = new List<ClassData>(_classes.Values);
            classes.Sort((a, b) => a.RP != b.RP ? b.RP.CompareTo(a.RP) : string.CompareOrdinal(a.Name, b.Name));
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            for (int i = 0; i < classes.Count; i++)
            {
                Dictionary<string, object> row = new Dictionary<string, object>();
                row["rank"] = i + 1;
                row["guild_name"] = classes[i].Name;
                row["guild_remark"] = classes[i].Remark;
                row["guild_rp"] = classes[i].RP;
                row["percent"] = (double)(i + 1) / classes.Count;
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// The class billboard (as BillboardCodec reads a GuildBillboard): Top holds the ranking under
        /// "content", New the asker's class row (empty without a class), Last stays empty. Other
        /// boards have no rows here.
        /// </summary>
        private void SendBillboard(GameServer.Client client, long[] args, PlayerInfoRPC_MiscAck ack)
        {
            Dictionary<string, object> billboard = new Dictionary<string, object>();
            billboard["Last"] = string.Empty;
            billboard["New"] = string.Empty;
            billboard["Top"] = string.Empty;
            if (IsClassBoard(args))
            {
                List<Dictionary<string, object>> rows = ClassRanking();
                Dictionary<string, object> top = new Dictionary<string, object>();
                top["content"] = ListOfDictCodec.Encode(rows);
                billboard["Top"] = NormalDictCodec.Encode(top);
                string own = ClassOf(client.Role.Name);
                Dictionary<string, object> row = rows.Find(r => (string)r["guild_name"] == own);
                billboard["New"] = row != null ? NormalDictCodec.Encode(row) : string.Empty;
            }
            client.SendMiscAck(ack, args, NormalDictCodec.Encode(billboard));
        }

        /// <summary>
        /// The place of the role's class on the class ranking (from 1), -1 without a class (the
        /// class page's "PlayerGuildRank").
        /// </summary>
        public int RankOf(string roleName)
        {
            string own = ClassOf(roleName);
            Dictionary<string, object> row = ClassRanking().Find(r => (string)r["guild_name"] == own);
            return row != null ? (int)row["rank"] : -1;
        }

        /// <summary>
        /// The asker's place: rank, percent in hundredths and points; zeros when he has none.
        /// </summary>
        private void OnCurrentRank(GameServer.Client client, long[] args, string json)
        {
            long rank = 0, percent = 0, points = 0;
            string own = ClassOf(client.Role.Name);
            if (IsClassBoard(args) && own != null)
            {
                Dictionary<string, object> row = ClassRanking().Find(r => (string)r["guild_name"] == own);
                rank = (int)row["rank"];
                percent = (long)((double)row["percent"] * 10000);
                points = (int)row["guild_rp"];
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.CurrentRankForBillboardGet, new long[] { rank, percent, points }, null);
        }

        private readonly GameServer _server;
        private readonly Dictionary<string, ClassData> _classes = new Dictionary<string, ClassData>();
        private readonly Dictionary<string, ClassData> _classOf = new Dictionary<string, ClassData>();
        private long _nextUID = 1;

        private Guild(GameServer server)
        {
            _server = server;
        }

        public static Guild Register(GameServer server)
        {
            Guild guild = new Guild(server);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GuildCreate] = guild.OnCreate;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GuildDataRetrieve] = (c, a, j) => guild.SendData(c);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GuildAppliableRetrieve] = guild.OnAppliableRetrieve;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GuildApply] = guild.OnApply;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GuildLeave] = guild.OnLeave;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GuildKick] = guild.OnKick;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GuildEditApplySetting] = guild.OnEditApplySetting;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GuildGetApplier] = guild.OnGetApplier;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GuildReplyApply] = guild.OnReplyApply;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GuildSetPosition] = guild.OnSetPosition;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GuildGetMsg] = (c, a, j) => guild.SendBoard(c);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GuildGetTotalRP] = (c, a, j) => c.SendMiscAck(PlayerInfoRPC_MiscAck.GuildGetTotalRaidPoint,
                new long[] { guild._classOf.ContainsKey(c.Role.Name) ? guild._classOf[c.Role.Name].RP : 0 }, string.Empty);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GuildSendMsg] = guild.OnSendMsg;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GuildEditTopMessage] = (c, a, j) => guild.OnEdit(c, data => data.TopMessage = j ?? string.Empty);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.GuildEditDescription] = (c, a, j) => guild.OnEdit(c, data => data.Remark = j ?? string.Empty);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.BillboardData] = (c, a, j) => guild.SendBillboard(c, a, PlayerInfoRPC_MiscAck.BillboardDataGet);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.NewBillboardData] = (c, a, j) => guild.SendBillboard(c, a, PlayerInfoRPC_MiscAck.NewBillboardDataGet);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.CurrentRankForBillboard] = guild.OnCurrentRank;
            return guild;
        }

        /// <summary>
        /// The class the role is in, null when none.
        /// </summary>
        public string ClassOf(string roleName)
        {
            ClassData data;
            return _classOf.TryGetValue(roleName, out data) ? data.Name : null;
        }

        private void OnCreate(GameServer.Client client, long[] args, string name)
        {
            string role = client.Role.Name;
            GuildCreateAck result = GuildCreateAck.Success;
            if (_classOf.ContainsKey(role))
            {
                result = GuildCreateAck.HAS_GUILD;
            }
            else if (string.IsNullOrEmpty(name) || name.Trim().Length == 0)
            {
                result = GuildCreateAck.NAME_NOT_VALID;
            }
            else if (name.Length > MaxNameLength)
            {
                result = GuildCreateAck.BAD_NAME_LEN;
            }
            else if (_classes.ContainsKey(name))
            {
                result = GuildCreateAck.GUILD_NAME_EXIST;
            }
            else if (_server.Shops.PurseOf(client.Role)[CoinType.GameCoin] < OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["SquardCost"].Value01)
            {
                result = GuildCreateAck.NO_MONEY;
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.GuildCreate, new long[] { (long)result }, name);
            if (result != GuildCreateAck.Success)
            {
                return;
            }
            // A class costs the table's SquardCost in money (UIClassJoinButton checks it first).
            Shops.Purse purse = _server.Shops.PurseOf(client.Role);
            purse[CoinType.GameCoin] -= OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["SquardCost"].Value01;
            client.SendPlayerRPC(PlayerInfoRPC.PropMiscUpdate, (int)CoinType.GameCoin, purse[CoinType.GameCoin]);
            ClassData data = new ClassData { UID = _nextUID++, Name = name };
            _classes[name] = data;
            Join(data, role, GuildPosition.Leader);
            SendData(client);
        }

        private void Join(ClassData data, string role, GuildPosition position)
        {
            data.Members[role] = position;
            data.JoinTimes[role] = System.DateTime.Now.ToBinary();
            data.Appliers.Remove(role);
            _classOf[role] = data;
        }

        /// <summary>
        /// The leader or sub-leader gets those who wait to join (role_name, role_level,
        /// role_career); anyone else an empty list.
        /// </summary>
        private void OnGetApplier(GameServer.Client client, long[] args, string json)
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            ClassData data;
            if (_classOf.TryGetValue(client.Role.Name, out data) && data.Members[client.Role.Name] != GuildPosition.Member)
            {
                foreach (string name in data.Appliers)
                {
                    WBAvatarData role = _server.FindRole(name);
                    Dictionary<string, object> entry = new Dictionary<string, object>();
                    entry["role_name"] = name;
                    entry["role_level"] = role != null ? role.LV : 1;
                    entry["role_career"] = role != null ? role.Career : 1;
                    list.Add(entry);
                }
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.GuildGetApplier, null, ListOfDictCodec.Encode(list));
        }

        /// <summary>
        /// (1 yes / 0 no, applier): the leader or sub-leader takes a waiting applier in (unless the
        /// class is full or he has joined another meanwhile) or turns him away; either way he
        /// waits no more. The asker gets the class's data; an applier taken in and in the game
        /// hears it (GuildApplyAck GetInDirectly), and the members in the game (he too) get the
        /// class's data with him.
        /// </summary>
        private void OnReplyApply(GameServer.Client client, long[] args, string applier)
        {
            ClassData data;
            if (!_classOf.TryGetValue(client.Role.Name, out data) || data.Members[client.Role.Name] == GuildPosition.Member
                || applier == null || !data.Appliers.Remove(applier))
            {
                SendData(client);
                return;
            }
            if (args.Length > 0 && args[0] == 1 && !_classOf.ContainsKey(applier) && data.Members.Count < MaxMembers)
            {
                Join(data, applier, GuildPosition.Member);
                GameServer.Client joined = _server.FindPlaying(applier);
                if (joined != null)
                {
                    joined.SendMiscAck(PlayerInfoRPC_MiscAck.GuildApplyAck, new long[] { (long)GuildApplyAck.GetInDirectly }, data.Name);
                }
                SendToMembers(data);
                return;
            }
            SendData(client);
        }

        /// <summary>
        /// The classes that take members: name, member count, system flag, join setting and remark.
        /// </summary>
        private void OnAppliableRetrieve(GameServer.Client client, long[] args, string json)
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            foreach (ClassData data in _classes.Values)
            {
                if (data.JoinSet == GuildApplySetting.Deny)
                {
                    continue;
                }
                Dictionary<string, object> entry = new Dictionary<string, object>();
                entry["guild_name"] = data.Name;
                entry["member_num"] = data.Members.Count;
                entry["system_guild"] = 0;
                entry["join_set"] = (int)data.JoinSet;
                entry["guild_remark"] = data.Remark;
                entry["reg_time"] = data.RegTime;
                list.Add(entry);
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.GuildAppliableRetrieve, null, ListOfDictCodec.Encode(list));
        }

        /// <summary>
        /// A class that joins at once takes the applier in (the members in the game, he too, get
        /// the class's data); one that needs approval keeps him for the leader; a full or closed
        /// class, or an applier already in one, is refused.
        /// </summary>
        private void OnApply(GameServer.Client client, long[] args, string name)
        {
            string role = client.Role.Name;
            ClassData data;
            GuildApplyAck result;
            if (!_classes.TryGetValue(name ?? string.Empty, out data))
            {
                result = GuildApplyAck.NOT_HAVE_CLASS;
            }
            else if (_classOf.ContainsKey(role))
            {
                result = GuildApplyAck.APPLIER_IS_EXTREME;
            }
            else if (data.JoinSet == GuildApplySetting.Deny)
            {
                result = GuildApplyAck.CLASS_FORBID_TO_JOIN;
            }
            else if (data.Members.Count >= MaxMembers)
            {
                result = GuildApplyAck.CLASS_IS_FULL;
            }
            else if (data.JoinSet == GuildApplySetting.AutoJoin)
            {
                result = GuildApplyAck.GetInDirectly;
                Join(data, role, GuildPosition.Member);
            }
            else
            {
                result = GuildApplyAck.Pending;
                if (!data.Appliers.Contains(role))
                {
                    data.Appliers.Add(role);
                }
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.GuildApplyAck, new long[] { (long)result }, name);
            if (result == GuildApplyAck.GetInDirectly)
            {
                SendToMembers(data);
            }
        }

        /// <summary>
        /// A leader leaves only when alone (the class then ends); the others leave freely, and the
        /// members in the game get the class's data without him.
        /// </summary>
        private void OnLeave(GameServer.Client client, long[] args, string json)
        {
            string role = client.Role.Name;
            ClassData data;
            GuildLeaveAck result = GuildLeaveAck.Success;
            if (!_classOf.TryGetValue(role, out data))
            {
                result = GuildLeaveAck.NoGuild;
            }
            else if (data.Members[role] == GuildPosition.Leader && data.Members.Count > 1)
            {
                result = GuildLeaveAck.NoRole;
            }
            else
            {
                data.Members.Remove(role);
                _classOf.Remove(role);
                if (data.Members.Count == 0)
                {
                    _classes.Remove(data.Name);
                }
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.GuildLeave, new long[] { (long)result }, null);
            SendData(client);
            if (result == GuildLeaveAck.Success)
            {
                SendToMembers(data);
            }
        }

        /// <summary>
        /// The leader or sub-leader puts out a member of lower position.
        /// </summary>
        private void OnKick(GameServer.Client client, long[] args, string target)
        {
            string role = client.Role.Name;
            ClassData data;
            GuildPosition targetPosition;
            if (!_classOf.TryGetValue(role, out data) || target == null || !data.Members.TryGetValue(target, out targetPosition)
                || data.Members[role] == GuildPosition.Member || targetPosition >= data.Members[role])
            {
                client.SendMiscAck(PlayerInfoRPC_MiscAck.GuildKickDone, new long[] { (long)OBDATEC.Common.SystemMessageType.InsufficientPermissions }, target);
                return;
            }
            data.Members.Remove(target);
            _classOf.Remove(target);
            client.SendMiscAck(PlayerInfoRPC_MiscAck.GuildKickDone, new long[] { (long)GuildGeneralAck.Success }, target);
            GameServer.Client kicked = _server.FindPlaying(target);
            if (kicked != null)
            {
                kicked.SendMiscAck(PlayerInfoRPC_MiscAck.GuildKicked, null, data.Name);
                SendData(kicked);
            }
            SendData(client);
        }

        /// <summary>
        /// (position, member): the leader sets another member's position; making him leader hands
        /// the class over (the old leader becomes sub-leader). The asker, and the member when in
        /// the game, get the class's data and GuildMemberDataUpdate with the member's name.
        /// </summary>
        private void OnSetPosition(GameServer.Client client, long[] args, string target)
        {
            string role = client.Role.Name;
            ClassData data;
            if (!_classOf.TryGetValue(role, out data) || data.Members[role] != GuildPosition.Leader || target == null || target == role
                || !data.Members.ContainsKey(target) || args.Length < 1 || args[0] <= (long)GuildPosition.First || args[0] >= (long)GuildPosition.Last)
            {
                SendData(client);
                return;
            }
            data.Members[target] = (GuildPosition)args[0];
            if (data.Members[target] == GuildPosition.Leader)
            {
                data.Members[role] = GuildPosition.SubLeader;
            }
            foreach (GameServer.Client told in new[] { client, _server.FindPlaying(target) })
            {
                if (told != null)
                {
                    SendData(told);
                    told.SendMiscAck(PlayerInfoRPC_MiscAck.GuildMemberDataUpdate, null, target);
                }
            }
        }

        /// <summary>
        /// The board of the asker's class (ListOfDictCodec text; empty without a class), the newest
        /// first (UIClassMessageBoardList turns it, the newest at the scroll's end).
        /// </summary>
        private void SendBoard(GameServer.Client client)
        {
            ClassData data;
            List<Dictionary<string, object>> board = new List<Dictionary<string, object>>();
            if (_classOf.TryGetValue(client.Role.Name, out data))
            {
                board.AddRange(data.Board);
                board.Reverse();
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.GuildGetMsg, null, ListOfDictCodec.Encode(board));
        }

        /// <summary>
        /// A member's post joins his class's board; every member in the game gets the board
        /// again.
        /// </summary>
        private void OnSendMsg(GameServer.Client client, long[] args, string message)
        {
            ClassData data;
            if (!_classOf.TryGetValue(client.Role.Name, out data) || string.IsNullOrEmpty(message))
            {
                return;
            }
            Dictionary<string, object> post = new Dictionary<string, object>();
            post["role_name"] = client.Role.Name;
            post["message"] = message;
            data.Board.Add(post);
            if (data.Board.Count > MaxBoardPosts)
            {
                data.Board.RemoveAt(0);
            }
            foreach (string member in data.Members.Keys)
            {
                GameServer.Client playing = _server.FindPlaying(member);
                if (playing != null)
                {
                    SendBoard(playing);
                }
            }
        }

        /// <summary>
        /// The leader or sub-leader sets the class's top message or description; every member in
        /// the game gets the class's data again.
        /// </summary>
        private void OnEdit(GameServer.Client client, System.Action<ClassData> edit)
        {
            ClassData data;
            if (!_classOf.TryGetValue(client.Role.Name, out data) || data.Members[client.Role.Name] == GuildPosition.Member)
            {
                SendData(client);
                return;
            }
            edit(data);
            SendToMembers(data);
        }

        private void SendToMembers(ClassData data)
        {
            foreach (string member in data.Members.Keys)
            {
                GameServer.Client playing = _server.FindPlaying(member);
                if (playing != null)
                {
                    SendData(playing);
                }
            }
        }

        private void OnEditApplySetting(GameServer.Client client, long[] args, string json)
        {
            ClassData data;
            if (_classOf.TryGetValue(client.Role.Name, out data) && data.Members[client.Role.Name] != GuildPosition.Member
                && args.Length > 0 && args[0] > (long)GuildApplySetting.First && args[0] < (long)GuildApplySetting.Last)
            {
                data.JoinSet = (GuildApplySetting)args[0];
            }
            SendData(client);
        }

        /// <summary>
        /// The role's class as Protocol.GuildData reads it; empty text when he has none.
        /// </summary>
        public void SendData(GameServer.Client client)
        {
            ClassData data;
            string text = string.Empty;
            if (_classOf.TryGetValue(client.Role.Name, out data))
            {
                Dictionary<string, object> guild = new Dictionary<string, object>();
                guild["guild_uid"] = data.UID;
                guild["guild_name"] = data.Name;
                guild["guild_remark"] = data.Remark;
                guild["top_message"] = data.TopMessage;
                guild["join_set"] = (int)data.JoinSet;
                guild["system_guild"] = 0;
                guild["guild_rp"] = data.RP;
                Dictionary<string, object> members = new Dictionary<string, object>();
                foreach (KeyValuePair<string, GuildPosition> member in data.Members)
                {
                    WBAvatarData role = _server.FindRole(member.Key);
                    Dictionary<string, object> entry = new Dictionary<string, object>();
                    entry["role_name"] = member.Key;
                    entry["guild_pos"] = (int)member.Value;
                    entry["role_level"] = role != null ? role.LV : 1;
                    entry["role_career"] = role != null ? role.Career : 1;
                    entry["is_online"] = _server.FindPlaying(member.Key) != null ? 1 : 0;
                    entry["map_serial"] = 1;
                    entry["last_quit"] = System.DateTime.Now.ToBinary();
                    entry["guild_join_time"] = data.JoinTimes[member.Key];
                    members[member.Key] = entry;
                }
                guild["member_data"] = members;
                text = NormalDictCodec.Encode(guild);
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.GuildDataRetrieveAck, null, text);
            if (client.PlayerEntityID != 0)
            {
                // The player's class name follows (the class page shows the leader's buttons by it).
                client.SendEvent(EventCode.SyncUpdateEntity, new Dictionary<byte, object>
                {
                    { 0, (int)ViewType.Game }, { 1, client.PlayerEntityID }, { 2, new Dictionary<byte, object> { { (byte)PlayerInfoProp.GuildName, data != null ? data.Name : string.Empty } } },
                });
            }
        }
    }
}
