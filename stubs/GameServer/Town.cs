// Stand-in for the game server's answers in the town (not part of the game's scripts): the post-load
// version check and value look-ups, moving the player's actor toward the point it walks to, and
// the teleport points that send the player to another map. Each answer is worked out from the
// request and the player's state here.
using System;
using System.Collections.Generic;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;
using Zenlebex.Framework;

namespace GameServerStandIn
{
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

        public static void Register(GameServer server)
        {
            server.MiscCmds[PlayerInfoRPC_MiscCmd.VersionCheck] = OnVersionCheck;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.PlayerGetValue] = OnGetValue;
            server.PlayerRPCs[PlayerInfoRPC.UpdateTargetPosition] = OnUpdateTargetPosition;
            server.PlayerRPCs[PlayerInfoRPC.CreateInstance] = OnCreateInstance;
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
        /// group 1) of the scene table, 0 when the story has no more.
        /// </summary>
        public static int NextGuideQuestID(string roleName)
        {
            int last;
            LastCompletedMainStory.TryGetValue(roleName ?? string.Empty, out last);
            int next = 0;
            foreach (SceneMain scene in BaseData<int, SceneMain>.Data.Values)
            {
                if (scene.MissionGroup == 1 && scene.ID > last && (next == 0 || scene.ID < next))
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
            Debug.LogWarning("[Town] no value " + key);
        }

        private static void SendValue(GameServer.Client client, string key, long value)
        {
            client.SendMiscAck(PlayerInfoRPC_MiscAck.PlayerGetValue, new long[] { value }, key);
        }

        /// <summary>
        /// The player's actor heads for the target point: its position, target and facing are
        /// updated for the client.
        /// </summary>
        private static void OnUpdateTargetPosition(GameServer.Client client, object[] args)
        {
            if (client.ActorEntityID == 0 || args.Length != 3 || !(args[0] is Vector3) || !(args[1] is Vector3) || !(args[2] is Vector3))
            {
                return;
            }
            client.SendEvent(EventCode.SyncUpdateEntity, new Dictionary<byte, object>
            {
                { 0, (int)ViewType.Game }, { 1, client.ActorEntityID }, { 2, new Dictionary<byte, object>
                {
                    { (byte)ActorInfoProp.Position, (Vector3)args[0] },
                    { (byte)ActorInfoProp.TargetPosition, (Vector3)args[1] },
                    { (byte)ActorInfoProp.FaceTo, (Vector3)args[2] },
                } },
            });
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
