// Stand-in for the game server's answers in the town (not part of the game's scripts): the post-load
// version check and value look-ups, moving the player's actor toward the point it walks to (for
// its own client and those who see it), the weapon taken out or put away, the players of a scene
// shown to each other, the teleport points that send the player to another map, and the channel
// menu and moves. Each answer is worked out from the request and the player's state here.
using System;
using System.Collections.Generic;
using LitJson;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;
using Zenlebex.Framework;

namespace GameServerStandIn
{
    public partial class GameServer
    {
        /// <summary>
        /// What each client has been shown of the other players: their player and actor entities.
        /// </summary>
        internal readonly Dictionary<Client, Dictionary<Client, int[]>> Shown = new Dictionary<Client, Dictionary<Client, int[]>>();

        /// <summary>
        /// Where each player last headed (its actor's position for those who see it arrive).
        /// </summary>
        internal readonly Dictionary<Client, Vector3> Positions = new Dictionary<Client, Vector3>();

        /// <summary>
        /// An entity of the player changed (SyncUpdateEntity): for its own client and for every
        /// client it is shown to.
        /// </summary>
        internal void SendUpdateToSeers(Client client, int entityID, Dictionary<byte, object> props)
        {
            Dictionary<byte, object> update = new Dictionary<byte, object> { { 0, (int)ViewType.Game }, { 1, entityID }, { 2, props } };
            client.SendEvent(EventCode.SyncUpdateEntity, update);
            foreach (KeyValuePair<Client, Dictionary<Client, int[]>> viewer in Shown)
            {
                if (viewer.Value.ContainsKey(client))
                {
                    viewer.Key.SendEvent(EventCode.SyncUpdateEntity, update);
                }
            }
        }
    }

    public static class Town
    {
        /// <summary>
        /// Key of the PlayerGetValue answer that carries the version check's result: 1 when the
        /// client's version is served, else the message saying why not.
        /// </summary>
        public const string VersionResultKey = "VersionResult";

        /// <summary>
        /// Key the client asks for the guided quest it should take next; 0 means none.
        /// </summary>
        public const string NextGuideQuestIDKey = "NextGuideQuestID";

        /// <summary>
        /// Key the class page asks for its class's place on the class ranking; -1 means none.
        /// </summary>
        public const string PlayerGuildRankKey = "PlayerGuildRank";

        public static void Register(GameServer server)
        {
            server.MiscCmds[PlayerInfoRPC_MiscCmd.VersionCheck] = OnVersionCheck;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.PlayerGetValue] = OnGetValue;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.ChangeWeaponState] = OnChangeWeaponState;
            server.PlayerRPCs[PlayerInfoRPC.UpdateTargetPosition] = OnUpdateTargetPosition;
            server.PlayerRPCs[PlayerInfoRPC.CreateInstance] = OnCreateInstance;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.TeleportCmd] = OnTeleportCmd;
        }

        /// <summary>
        /// The channels of this one server (a guess; no table names them).
        /// </summary>
        public const int Channels = 3;

        /// <summary>
        /// The channel menu request is answered (RequestMenu2) with this server, named as the
        /// configuration names it, the player's channel, the channels and the players in the game;
        /// a move to one of its channels sends the player to its scene again there, as at entry.
        /// </summary>
        private static void OnTeleportCmd(GameServer.Client client, long[] args, string serverName)
        {
            GameServer server = (GameServer)client.Connection.Server;
            if (client.Role == null || args.Length == 0)
            {
                return;
            }
            if (args[0] == (long)TeleportCmdIndex.RequestMenu)
            {
                int connections = 0;
                foreach (GameServer.Client each in server.Clients)
                {
                    connections += each.Role != null ? 1 : 0;
                }
                JsonData menu = new JsonData();
                menu["Name"] = OBDATEC.ConfigManager.AppName;
                menu["FlowIndex"] = client.Channel;
                menu["NumFlow"] = Channels;
                JsonData entry = new JsonData();
                entry["Name"] = OBDATEC.ConfigManager.AppName;
                entry["Connections"] = connections;
                menu["ServerList"] = new JsonData();
                menu["ServerList"].Add(entry);
                client.SendMiscAck(PlayerInfoRPC_MiscAck.ReadyTeleport, new long[] { (long)TeleportCmdIndex.RequestMenu2 }, menu.ToJson());
            }
            else if (args[0] == (long)TeleportCmdIndex.RequestTeleport && args.Length == 2 && serverName == OBDATEC.ConfigManager.AppName && args[1] >= 0 && args[1] < Channels)
            {
                client.Channel = (int)args[1];
                client.SendLoginEvent(EventCode.Teleport, client.SceneID, null, null);
            }
        }

        /// <summary>
        /// The client's version (VersionID) is served when it is not older than this server's own
        /// (the version in the configuration both read); an older or missing one is refused.
        /// </summary>
        public static int CheckVersion(string clientVersion)
        {
            Version client, served;
            if (!Version.TryParse(clientVersion ?? string.Empty, out client)
                || (Version.TryParse(OBDATEC.ConfigManager.VersionID, out served) && client < served))
            {
                return (int)SystemMessageType.VersionTooLate;
            }
            return 1;
        }

        private static void OnVersionCheck(GameServer.Client client, long[] args, string jsonData)
        {
            Dictionary<string, object> versions = NormalDictCodec.Decode(jsonData ?? string.Empty);
            object version;
            versions.TryGetValue("VersionID", out version);
            SendValue(client, VersionResultKey, CheckVersion(version as string));
        }

        /// <summary>
        /// The last main-story quest each role has completed (by role name; none yet: 0).
        /// </summary>
        public static readonly Dictionary<string, int> LastCompletedMainStory = new Dictionary<string, int>();

        /// <summary>
        /// The guided quest after the last completed one: the next main-story quest (mission
        /// group 1) of the scene table played in a map (not a town quest, scene type 1), as the
        /// client's first guided quest is; 0 when the story has no more.
        /// </summary>
        public static int NextGuideQuestID(string roleName)
        {
            int last;
            LastCompletedMainStory.TryGetValue(roleName ?? string.Empty, out last);
            int next = 0;
            foreach (SceneMain scene in BaseData<int, SceneMain>.Data.Values)
            {
                if (scene.MissionGroup == 1 && scene.SceneType != 1 && scene.ID > last && (next == 0 || scene.ID < next))
                {
                    next = scene.ID;
                }
            }
            return next;
        }

        /// <summary>
        /// An unknown key, or a client with no role in play, gets no answer.
        /// </summary>
        private static void OnGetValue(GameServer.Client client, long[] args, string key)
        {
            if (key == NextGuideQuestIDKey && client.Role != null)
            {
                SendValue(client, key, NextGuideQuestID(client.Role.Name));
                return;
            }
            if (key == PlayerGuildRankKey && client.Role != null)
            {
                SendValue(client, key, ((GameServer)client.Connection.Server).Guild.RankOf(client.Role.Name));
                return;
            }
            Debug.LogWarning("[Town] no value " + key);
        }

        private static void SendValue(GameServer.Client client, string key, long value)
        {
            client.SendMiscAck(PlayerInfoRPC_MiscAck.PlayerGetValue, new long[] { value }, key);
        }

        /// <summary>
        /// The player's actor heads for the target point: its position, target and facing are
        /// updated for the client and for those it is shown to.
        /// </summary>
        private static void OnUpdateTargetPosition(GameServer.Client client, object[] args)
        {
            if (client.ActorEntityID == 0 || args.Length != 3 || !(args[0] is Vector3) || !(args[1] is Vector3) || !(args[2] is Vector3))
            {
                return;
            }
            GameServer server = (GameServer)client.Connection.Server;
            server.Positions[client] = (Vector3)args[1];
            server.SendUpdateToSeers(client, client.ActorEntityID, new Dictionary<byte, object>
            {
                { (byte)ActorInfoProp.Position, (Vector3)args[0] },
                { (byte)ActorInfoProp.TargetPosition, (Vector3)args[1] },
                { (byte)ActorInfoProp.FaceTo, (Vector3)args[2] },
            });
        }

        /// <summary>
        /// The player takes its weapon out or puts it away (WeaponState): the state is kept
        /// (PlayerWeaponState) and its actor plays the motion (ActorInfoRPC.WeaponState), for its
        /// own client and those it is shown to.
        /// </summary>
        private static void OnChangeWeaponState(GameServer.Client client, long[] args, string jsonData)
        {
            if (client.ActorEntityID == 0 || args.Length != 1 || (args[0] != (int)WeaponState.None && args[0] != (int)WeaponState.TakeOut))
            {
                return;
            }
            GameServer server = (GameServer)client.Connection.Server;
            client.WeaponState = (int)args[0];
            server.SendUpdateToSeers(client, client.PlayerEntityID, new Dictionary<byte, object> { { (byte)PlayerInfoProp.PlayerWeaponState, client.WeaponState } });
            foreach (KeyValuePair<GameServer.Client, Dictionary<GameServer.Client, int[]>> viewer in server.Shown)
            {
                if (viewer.Key == client || viewer.Value.ContainsKey(client))
                {
                    viewer.Key.SendEntityRPC(client.ActorEntityID, (byte)ActorInfoRPC.WeaponState, client.WeaponState);
                }
            }
        }

        /// <summary>
        /// A player has (re)loaded its map: what it was shown before and what others were shown of
        /// it go; then it and every other player in the same scene are shown to each other.
        /// </summary>
        public static void ShowPlayersAround(GameServer server, GameServer.Client client)
        {
            server.Positions.Remove(client);
            Dictionary<GameServer.Client, int[]> seen;
            if (server.Shown.TryGetValue(client, out seen))
            {
                foreach (int[] ids in seen.Values)
                {
                    client.SendRemoveEntities(ids);
                }
            }
            server.Shown[client] = new Dictionary<GameServer.Client, int[]>();
            HideFromOthers(server, client);
            foreach (GameServer.Client other in server.Clients)
            {
                if (other != client && other.PlayerEntityID != 0 && other.SceneID == client.SceneID && server.Shown.ContainsKey(other) && server.Battle.SharesMap(client, other))
                {
                    Show(server, other, client);
                    Show(server, client, other);
                }
            }
        }

        /// <summary>
        /// A player's client left the game: those it was shown to drop it.
        /// </summary>
        public static void OnLeft(GameServer server, ExitGames.Client.Photon.ServerConnection connection)
        {
            GameServer.Client client = null;
            foreach (GameServer.Client each in server.Clients)
            {
                client = each.Connection == connection ? each : client;
            }
            if (client == null)
            {
                return;
            }
            HideFromOthers(server, client);
            server.Shown.Remove(client);
            server.Positions.Remove(client);
        }

        private static void HideFromOthers(GameServer server, GameServer.Client client)
        {
            foreach (KeyValuePair<GameServer.Client, Dictionary<GameServer.Client, int[]>> viewer in server.Shown)
            {
                int[] ids;
                if (viewer.Key != client && viewer.Value.TryGetValue(client, out ids))
                {
                    viewer.Key.SendRemoveEntities(ids);
                    viewer.Value.Remove(client);
                }
            }
        }

        private static void Show(GameServer server, GameServer.Client viewer, GameServer.Client player)
        {
            Vector3 position;
            server.Positions.TryGetValue(player, out position);
            viewer.SendCreateEntity(player.PlayerEntityID, EntityType.PlayerInfo, server.PlayerProps(player));
            viewer.SendCreateEntity(player.ActorEntityID, EntityType.ActorInfo, GameServer.ActorProps(player.PlayerEntityID, position, 5f, Vector3.forward));
            server.Shown[viewer][player] = new[] { player.PlayerEntityID, player.ActorEntityID };
        }

        /// <summary>
        /// A teleport point names the map it leads to: a map of the scene table sends the player
        /// there (as at login, the client then loads it and reports LoadMapDone); any other is refused.
        /// </summary>
        private static void OnCreateInstance(GameServer.Client client, object[] args)
        {
            if (client.Role == null || args.Length != 1 || !(args[0] is int))
            {
                return;
            }
            int sceneID = (int)args[0];
            if (!BaseData<int, SceneElement>.Data.ContainsKey(sceneID))
            {
                Debug.LogWarning("[Town] no map " + sceneID);
                return;
            }
            client.SendLoginEvent(EventCode.Teleport, sceneID, null, null);
        }
    }
}
