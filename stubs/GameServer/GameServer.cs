// Stand-in for the game server (not part of the game's scripts): a plain in-process server that the
// Photon stand-in reaches at the configured address. It keeps accounts and roles in memory and
// answers each request from its content with the login events (EventCode) and, once the client has
// loaded its map (OpCode.LoadMapDone), creates the map, player and actor entities with the sync
// events. The client's calls on its player entity are answered by the handlers in PlayerRPCs and
// MiscCmds, which later slices extend.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using LitJson;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;
using Zenlebex.Framework;

namespace GameServerStandIn
{
    public partial class GameServer : InProcessServer
    {
        /// <summary>
        /// The town scene the game starts in.
        /// </summary>
        public const int TownSceneID = 40000007;
        public const int TownMapGroupID = 40901000;

        /// <summary>
        /// One connected client: its account, the role it plays and its entities.
        /// </summary>
        public class Client
        {
            public ServerConnection Connection;
            public Account Account;
            public WBAvatarData Role;
            public string Ticket;
            public int MapEntityID;
            public int PlayerEntityID;
            public int ActorEntityID;
            /// <summary>The scene the client was last sent to (EventCode.Teleport).</summary>
            public int SceneID;
            /// <summary>The channel it plays on (the FlowIndex it entered with, or the one it moved to).</summary>
            public int Channel;
            /// <summary>The weapon taken out or put away (WeaponState), as the player left it.</summary>
            public int WeaponState;

            public void SendEvent(EventCode code, Dictionary<byte, object> parameters)
            {
                Connection.SendEvent(new EventData { Code = (byte)code, Parameters = parameters });
            }

            /// <summary>The entities go from the client's view (SyncRemoveEntities).</summary>
            public void SendRemoveEntities(params int[] ids)
            {
                SendEvent(EventCode.SyncRemoveEntities, new Dictionary<byte, object> { { 0, (int)ViewType.Game }, { 1, ids } });
            }

            public void SendLoginEvent(EventCode code, int result, string data, string extra)
            {
                Dictionary<byte, object> parameters = new Dictionary<byte, object>();
                parameters[(byte)LoginEventParam.Code] = result;
                if (data != null)
                {
                    parameters[(byte)LoginEventParam.Data] = data;
                }
                if (extra != null)
                {
                    parameters[(byte)LoginEventParam.Extra] = extra;
                }
                if (code == EventCode.Teleport)
                {
                    // The map is left: its entities go from the client's view before its scene unloads.
                    SceneID = result;
                    RemoveOwnEntities();
                }
                SendEvent(code, parameters);
            }

            public void RemoveOwnEntities()
            {
                if (PlayerEntityID != 0)
                {
                    SendRemoveEntities(MapEntityID, PlayerEntityID, ActorEntityID);
                    PlayerEntityID = 0;
                }
            }

            public void SendCreateEntity(int entityID, EntityType type, Dictionary<byte, object> props)
            {
                SendEvent(EventCode.SyncCreateEntity, new Dictionary<byte, object>
                {
                    { 0, (int)ViewType.Game }, { 1, entityID }, { 2, (byte)type }, { 3, props },
                });
            }

            public void SendEntityRPC(int entityID, byte funcID, params object[] args)
            {
                SendEvent(EventCode.SyncEntityRPC, new Dictionary<byte, object>
                {
                    { 0, (int)ViewType.Game }, { 1, entityID }, { 2, funcID }, { 3, args },
                });
            }

            public void SendPlayerRPC(PlayerInfoRPC funcID, params object[] args)
            {
                SendEntityRPC(PlayerEntityID, (byte)funcID, args);
            }

            public void SendMiscAck(PlayerInfoRPC_MiscAck subCode, long[] args, string jsonData)
            {
                SendPlayerRPC(PlayerInfoRPC.MiscAck, (int)subCode, args ?? new long[0], jsonData ?? string.Empty);
            }
        }

        /// <summary>
        /// Answers to the client's calls on its player entity (PlayerInfoRPC), with their arguments.
        /// </summary>
        public readonly Dictionary<PlayerInfoRPC, Action<Client, object[]>> PlayerRPCs = new Dictionary<PlayerInfoRPC, Action<Client, object[]>>();

        /// <summary>
        /// Answers to the client's calls on its map entity (MapInfoRPC), with their arguments.
        /// </summary>
        public readonly Dictionary<MapInfoRPC, Action<Client, object[]>> MapRPCs = new Dictionary<MapInfoRPC, Action<Client, object[]>>();

        /// <summary>
        /// Answers to the sub-commands of PlayerInfoRPC.MiscCmd: (client, number arguments, JSON).
        /// </summary>
        public readonly Dictionary<PlayerInfoRPC_MiscCmd, Action<Client, long[], string>> MiscCmds = new Dictionary<PlayerInfoRPC_MiscCmd, Action<Client, long[], string>>();

        /// <summary>
        /// Raised once the client's player is assured as its own, before InitDone: the parts send
        /// what the player starts with.
        /// </summary>
        public event Action<Client> PlayerAssured = delegate { };

        /// <summary>
        /// The players' items (Inventory.cs).
        /// </summary>
        public readonly Inventory Items;

        /// <summary>
        /// The GM levels (Menus.cs).
        /// </summary>
        public readonly Menus Menus;

        /// <summary>
        /// The roles' purses and the shops' answers (Shops.cs).
        /// </summary>
        public readonly Shops Shops;

        /// <summary>
        /// The options menu's GM reports and serial codes (Status.cs).
        /// </summary>
        public readonly Status Status;

        /// <summary>
        /// The quest parties and raids (Battle.cs).
        /// </summary>
        public readonly Battle Battle;

        /// <summary>
        /// The roles' skills and slots (Skills.cs).
        /// </summary>
        public readonly Skills Skills;

        /// <summary>
        /// The roles' action points (Daily.cs), which jobs and quests spend.
        /// </summary>
        public Baito AP;

        private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
        private readonly Dictionary<ServerConnection, Client> _clients = new Dictionary<ServerConnection, Client>();
        private readonly Dictionary<OpCode, Action<Client, Dictionary<byte, object>>> _operations = new Dictionary<OpCode, Action<Client, Dictionary<byte, object>>>();
        private int _nextEntityID = 1;

        public GameServer()
        {
            _operations[OpCode.Login] = OnLogin;
            _operations[OpCode.LoginName] = OnLoginName;
            _operations[OpCode.LoginCreateRole] = OnCreateRole;
            _operations[OpCode.LoginDeleteRole] = OnDeleteRole;
            _operations[OpCode.LoginToGame] = OnLoginToGame;
            _operations[OpCode.GameLogin] = OnGameLogin;
            _operations[OpCode.LoadMapDone] = OnLoadMapDone;
            _operations[OpCode.SyncEntityRPC] = OnEntityRPC;
            PlayerRPCs[PlayerInfoRPC.MiscCmd] = OnMiscCmd;
            Items = Inventory.Register(this);
            Town.Register(this);
            Shops = Shops.Register(this);
            Status = Status.Register(this);
            Battle = Battle.Register(this);
            Social = Social.Register(this);
            Guild = Guild.Register(this);
            Skills = Skills.Register(this);
            Growth.Register(this);
            Daily.Register(this);
            Menus = Menus.Register(this);
            Tutorial.Register(this);
        }

        /// <summary>
        /// Starts a server at the address ("127.0.0.1:5055").
        /// </summary>
        public static GameServer Start(string address)
        {
            GameServer server = new GameServer();
            Listen(address, server);
            return server;
        }

        public Account FindAccount(string name)
        {
            Account account;
            return _accounts.TryGetValue(name, out account) ? account : null;
        }

        /// <summary>
        /// The connection playing the role, or null.
        /// </summary>
        public Client FindClient(WBAvatarData role)
        {
            foreach (Client client in _clients.Values)
            {
                if (client.Role == role)
                {
                    return client;
                }
            }
            return null;
        }

        public override void OnConnected(ServerConnection connection)
        {
            _clients[connection] = new Client { Connection = connection };
        }

        public override void OnDisconnected(ServerConnection connection)
        {
            Town.OnLeft(this, connection);
            _clients.Remove(connection);
        }

        public override void OnOperationRequest(ServerConnection connection, OperationRequest request)
        {
            Client client;
            Action<Client, Dictionary<byte, object>> operation;
            if (!_clients.TryGetValue(connection, out client))
            {
                return;
            }
            if (!_operations.TryGetValue((OpCode)request.OperationCode, out operation))
            {
                Debug.LogWarning("[GameServer] no answer to operation " + (OpCode)request.OperationCode);
                return;
            }
            operation(client, request.Parameters ?? new Dictionary<byte, object>());
        }

        /// <summary>
        /// An unknown account is made by its first login; a known one needs its password. The answer
        /// is the role list, or straight the ticket when a player logs in again into the game.
        /// </summary>
        private void OnLogin(Client client, Dictionary<byte, object> parameters)
        {
            RequestLogin request = new RequestLogin((byte)OpCode.Login) { Parameters = parameters };
            if (!request.TryValidateParameters())
            {
                client.SendLoginEvent(EventCode.LoginFailed, (int)SystemMessageType.ErrorPasswordOrAccount, null, null);
                return;
            }
            Dictionary<string, object> accountArgs = NormalDictCodec.Decode(request.AccountInfo ?? string.Empty);
            string name = accountArgs.ContainsKey("account") ? Convert.ToString(accountArgs["account"]) : string.Empty;
            if (string.IsNullOrEmpty(name))
            {
                client.SendLoginEvent(EventCode.LoginFailed, (int)SystemMessageType.InvaildAccount, null, null);
                return;
            }
            if (string.IsNullOrEmpty(request.Password))
            {
                client.SendLoginEvent(EventCode.LoginFailed, (int)SystemMessageType.ErrorPassword, null, null);
                return;
            }

            Account account = FindAccount(name);
            if (account == null)
            {
                account = new Account { Name = name, Password = request.Password };
                _accounts[name] = account;
            }
            else if (account.Password != request.Password)
            {
                client.SendLoginEvent(EventCode.LoginFailed, (int)SystemMessageType.ErrorPassword, null, null);
                return;
            }
            foreach (Client other in new List<Client>(_clients.Values))
            {
                if (other != client && other.Account == account)
                {
                    // The account logs in elsewhere: the earlier client is told so and let go.
                    other.SendLoginEvent(EventCode.LoginFailed, (int)SystemMessageType.SameAccount, null, null);
                    other.Connection.Disconnect();
                }
            }
            client.Account = account;

            bool isReconnect = accountArgs.ContainsKey("isreconnect") && Convert.ToString(accountArgs["isreconnect"]) == true.ToString();
            if (isReconnect && account.PlayingRole != null)
            {
                client.Role = account.PlayingRole;
                SendTicket(client);
                return;
            }
            account.PlayingRole = null;
            client.SendLoginEvent(EventCode.LoginRoleList, account.RolesColumn, RoleList(account), AccountMisc(account));
        }

        private void OnLoginName(Client client, Dictionary<byte, object> parameters)
        {
            if (client.Account == null)
            {
                return;
            }
            RequestLoginName request = new RequestLoginName((byte)OpCode.LoginName) { Parameters = parameters };
            string name = request.TryValidateParameters() ? request.Name : null;
            client.SendLoginEvent(EventCode.LoginName, CheckName(name), null, null);
        }

        /// <summary>
        /// NewRoleSlotStr "0" creates the role in its slot (the first free one if that is taken); "1"
        /// would buy a slot with diamonds, which no account here has.
        /// </summary>
        private void OnCreateRole(Client client, Dictionary<byte, object> parameters)
        {
            if (client.Account == null)
            {
                return;
            }
            RequestLoginCreateRole request = new RequestLoginCreateRole((byte)OpCode.LoginCreateRole) { Parameters = parameters };
            if (!request.TryValidateParameters() || request.NewRoleSlotStr != "0")
            {
                client.SendLoginEvent(EventCode.CreateRoleResponse, (int)SystemMessageType.TemporaryNotCreateFigure, null, null);
                return;
            }
            WBAvatarData role;
            try
            {
                role = WBAvatarData.ToObject(JsonMapper.ToObject(request.CreateRoleStr));
            }
            catch (Exception)
            {
                client.SendLoginEvent(EventCode.CreateRoleResponse, (int)SystemMessageType.TemporaryNotCreateFigure, null, null);
                return;
            }
            int result = CheckName(role.Name);
            // The role goes into the slot the role screen made it in, when that slot is free.
            int slot = role.Order >= 0 && role.Order < client.Account.SlotCount && client.Account.RoleInSlot(role.Order) == null ? role.Order : client.Account.FreeSlot();
            if (result == 0 && slot < 0)
            {
                result = (int)SystemMessageType.FigureSlotLimited;
            }
            if (result != 0)
            {
                client.SendLoginEvent(EventCode.CreateRoleResponse, result, null, null);
                return;
            }
            role.Order = slot;
            role.LV = 1;
            role.TutorialState = 0;
            client.Account.Roles.Add(role);
            client.SendLoginEvent(EventCode.CreateRoleResponse, 0, RoleList(client.Account), null);
        }

        private void OnDeleteRole(Client client, Dictionary<byte, object> parameters)
        {
            if (client.Account == null)
            {
                return;
            }
            RequestLoginDeleteRole request = new RequestLoginDeleteRole((byte)OpCode.LoginDeleteRole) { Parameters = parameters };
            WBAvatarData role = request.TryValidateParameters() ? client.Account.RoleInSlot(request.RoleIndex) : null;
            if (role == null)
            {
                client.SendLoginEvent(EventCode.DeleteRoleResponse, (int)SystemMessageType.SelectFigure, null, null);
                return;
            }
            client.Account.Roles.Remove(role);
            if (client.Account.PlayingRole == role)
            {
                client.Account.PlayingRole = null;
            }
            client.SendLoginEvent(EventCode.DeleteRoleResponse, 0, RoleList(client.Account), null);
        }

        private void OnLoginToGame(Client client, Dictionary<byte, object> parameters)
        {
            if (client.Account == null)
            {
                return;
            }
            RequestLoginToGame request = new RequestLoginToGame((byte)OpCode.LoginToGame) { Parameters = parameters };
            WBAvatarData role = request.TryValidateParameters() ? client.Account.RoleInSlot(request.RoleIndex) : null;
            if (role == null)
            {
                client.SendLoginEvent(EventCode.GameLoginFailed, (int)SystemMessageType.SelectFigure, null, null);
                return;
            }
            client.Role = role;
            client.Account.PlayingRole = role;
            client.Channel = request.FlowIndex;
            Tutorial.OnEnterGame(role, request.TutorialIndex);
            SendTicket(client);
        }

        private void SendTicket(Client client)
        {
            client.Ticket = Guid.NewGuid().ToString("N");
            client.SendLoginEvent(EventCode.LoginTicket, 0, client.Ticket, null);
        }

        private void OnGameLogin(Client client, Dictionary<byte, object> parameters)
        {
            RequestGameLogin request = new RequestGameLogin((byte)OpCode.GameLogin) { Parameters = parameters };
            if (client.Role == null || client.Ticket == null || !request.TryValidateParameters() || request.Ticket != client.Ticket)
            {
                client.SendLoginEvent(EventCode.GameLoginFailed, (int)SystemMessageType.InvaildAccount, null, null);
                return;
            }
            client.Ticket = null;
            Menus.SendGmLevel(client);
            client.SendLoginEvent(EventCode.Teleport, TownSceneID, null, null);
        }

        /// <summary>
        /// The client shows its map: the map, its player and the player's actor are created there,
        /// and the player is named as the client's own.
        /// </summary>
        private void OnLoadMapDone(Client client, Dictionary<byte, object> parameters)
        {
            if (client.Role == null)
            {
                return;
            }
            client.RemoveOwnEntities();
            client.MapEntityID = NewEntityID();
            client.PlayerEntityID = NewEntityID();
            client.ActorEntityID = NewEntityID();

            client.SendCreateEntity(client.MapEntityID, EntityType.MapInfo, new Dictionary<byte, object>
            {
                { (byte)MapInfoProp.MapGroupId, Battle.MapGroupOf(client) },
            });
            client.SendCreateEntity(client.PlayerEntityID, EntityType.PlayerInfo, PlayerProps(client));
            client.SendCreateEntity(client.ActorEntityID, EntityType.ActorInfo, ActorProps(client.PlayerEntityID, Vector3.zero, 5f, Vector3.forward));
            client.SendPlayerRPC(PlayerInfoRPC.AssurePlayerEntity);
            PlayerAssured(client);
            client.SendPlayerRPC(PlayerInfoRPC.InitDone);
            client.SendEvent(EventCode.SyncUpdateEntity, new Dictionary<byte, object> { { 0, (int)ViewType.Game }, { 1, client.PlayerEntityID }, { 2, new Dictionary<byte, object> { { (byte)PlayerInfoProp.PlayerWeaponState, client.WeaponState } } } });
            Town.ShowPlayersAround(this, client);
            Status.SendCombatInfo(client);
            Battle.OnMapLoaded(client);
        }

        private void OnEntityRPC(Client client, Dictionary<byte, object> parameters)
        {
            object entityID, funcID, args;
            if (!parameters.TryGetValue(1, out entityID) || !parameters.TryGetValue(2, out funcID) || !parameters.TryGetValue(3, out args))
            {
                return;
            }
            Action<Client, object[]> answer;
            if ((int)entityID == client.PlayerEntityID && PlayerRPCs.TryGetValue((PlayerInfoRPC)(byte)funcID, out answer))
            {
                answer(client, (object[])args ?? new object[0]);
                return;
            }
            if ((int)entityID == client.MapEntityID && MapRPCs.TryGetValue((MapInfoRPC)(byte)funcID, out answer))
            {
                answer(client, (object[])args ?? new object[0]);
                return;
            }
            Debug.LogWarning("[GameServer] no answer to RPC " + funcID + " on entity " + entityID);
        }

        private void OnMiscCmd(Client client, object[] args)
        {
            Action<Client, long[], string> answer;
            if (args.Length == 3 && args[0] is int && MiscCmds.TryGetValue((PlayerInfoRPC_MiscCmd)(int)args[0], out answer))
            {
                answer(client, (long[])args[1], (string)args[2]);
                return;
            }
            Debug.LogWarning("[GameServer] no answer to MiscCmd " + (args.Length > 0 ? args[0] : null));
        }

        /// <summary>
        /// An actor's properties as its entity is created: the entity it acts for, where it stands
        /// (and is headed), its speed and facing; alive, targetable from now, no buffs.
        /// </summary>
        public static Dictionary<byte, object> ActorProps(int srcEntityID, Vector3 position, float moveSpeed, Vector3 faceTo)
        {
            return new Dictionary<byte, object>
            {
                { (byte)ActorInfoProp.SrcEntityID, srcEntityID },
                { (byte)ActorInfoProp.TargetPosition, position },
                { (byte)ActorInfoProp.MoveType, (byte)0 },
                { (byte)ActorInfoProp.MoveSpeed, moveSpeed },
                { (byte)ActorInfoProp.FaceTo, faceTo },
                { (byte)ActorInfoProp.AliveType, (byte)0 },
                { (byte)ActorInfoProp.Position, position },
                { (byte)ActorInfoProp.CanBetargetUntil, DateTime.Now },
                { (byte)ActorInfoProp.BuffEffectList, string.Empty },
            };
        }

        /// <summary>
        /// 0 when the name can be given to a new role, else the message saying why not.
        /// </summary>
        private int CheckName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Trim().Length == 0)
            {
                return (int)SystemMessageType.BadFormatName;
            }
            return FindRole(name) != null ? (int)SystemMessageType.SameName : 0;
        }

        private static string RoleList(Account account)
        {
            JsonData list = new JsonData();
            list.SetJsonType(JsonType.Array);
            foreach (WBAvatarData role in account.Roles)
            {
                list.Add(WBAvatarData.ToJson(role));
            }
            return list.ToJson();
        }

        private static string AccountMisc(Account account)
        {
            Dictionary<string, object> misc = new Dictionary<string, object>();
            misc["IsDoneTutorial"] = account.IsDoneTutorial ? 1 : 0;
            return NormalDictCodec.Encode(misc);
        }

        /// <summary>
        /// The player entity's properties, all of them (a prop the client first reads unsent, it
        /// sends back as its own change): the role's own, dressed in the avatar pieces it wears.
        /// </summary>
        public Dictionary<byte, object> PlayerProps(Client client)
        {
            WBAvatarData role = client.Role;
            Dictionary<byte, object> props = new Dictionary<byte, object>
            {
                { (byte)PlayerInfoProp.PlayerName, role.Name },
                { (byte)PlayerInfoProp.PlayerClass, role.Career },
                { (byte)PlayerInfoProp.PlayerGender, role.Gender },
                { (byte)PlayerInfoProp.PlayerLevel, role.LV },
                { (byte)PlayerInfoProp.PlayerWeapon, role.Weapon },
                { (byte)PlayerInfoProp.PlayerFaceStyle, role.FaceStyle },
                { (byte)PlayerInfoProp.PlayerSkinColor, role.SkinColor },
                { (byte)PlayerInfoProp.PlayerSkinIntensity, (float)role.SkinIntensity },
                { (byte)PlayerInfoProp.PlayerHairStyle, role.HairStyle },
                { (byte)PlayerInfoProp.PlayerHairColorR, (float)role.HairColorR },
                { (byte)PlayerInfoProp.PlayerHairColorG, (float)role.HairColorG },
                { (byte)PlayerInfoProp.PlayerHairColorB, (float)role.HairColorB },
                { (byte)PlayerInfoProp.DeadFlag, 0 },
                { (byte)PlayerInfoProp.RebornLimit, 0 },
                { (byte)PlayerInfoProp.GuildName, Guild.ClassOf(role.Name) ?? string.Empty },
                { (byte)PlayerInfoProp.PlayerAvatarHeadWear, 0 },
                { (byte)PlayerInfoProp.PlayerAvatarBodyUpper, role.BodyUpper },
                { (byte)PlayerInfoProp.PlayerAvatarBodyLower, role.BodyLower },
                { (byte)PlayerInfoProp.PlayerAvatarWaist, 0 },
                { (byte)PlayerInfoProp.PlayerAvatarBack, 0 },
                { (byte)PlayerInfoProp.PlayerWeaponState, client.WeaponState },
            };
            Status.Dress(client, props);
            return props;
        }
    }
}
