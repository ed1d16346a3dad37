using System;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework.Logging;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The client's player entity: its synced props, the server's calls on it, and the SendRPC*
    /// wrappers that send the client's calls under their PlayerInfoRPC / PlayerInfoRPC_MiscCmd codes.
    /// Partial, so that each slice adds the wrappers and answers its own files call.
    /// </summary>
    public partial class PlayerInfo : PlayerInfoBase<ServerPeer, MapView>
    {
        /// <summary>
        /// Sub-code answers of PlayerInfoRPC.MiscAck (PlayerInfoRPC_MiscAck), keyed by sub-code.
        /// </summary>
        private Dictionary<int, Action<long[], string>> _miscAckHandlers = new Dictionary<int, Action<long[], string>>();

        public PlayerInfo(int entityID, byte entityType, Dictionary<byte, object> serializedProps)
            : base(entityID, entityType, serializedProps)
        {
        }

        /// <summary>
        /// True once the server has said this entity is the player of this client.
        /// </summary>
        public bool IsMainPlayer { get; private set; }

        /// <summary>
        /// True once the server has sent the player's data (PlayerInfoRPC.InitDone).
        /// </summary>
        public bool IsInitDone { get; private set; }

        public string PlayerName { get { return _syncPlayerName; } }
        public int PlayerClass { get { return _syncPlayerClass; } }
        public int PlayerGender { get { return _syncPlayerGender; } }
        public int PlayerLevel { get { return _syncPlayerLevel; } }
        public int PlayerWeapon { get { return _syncPlayerWeapon; } }
        public int PlayerFaceStyle { get { return _syncPlayerFaceStyle; } }
        public int PlayerSkinColor { get { return _syncPlayerSkinColor; } }
        public float PlayerSkinIntensity { get { return _syncPlayerSkinIntensity; } }
        public int PlayerHairStyle { get { return _syncPlayerHairStyle; } }
        public Color PlayerHairColor { get { return new Color(_syncPlayerHairColorR, _syncPlayerHairColorG, _syncPlayerHairColorB); } }
        public int DeadFlag { get { return _syncDeadFlag; } }
        public int RebornLimit { get { return _syncRebornLimit; } }
        public string GuildName { get { return _syncGuildName; } }
        public int AvatarHeadWear { get { return _syncAvatarHeadWear; } }
        public int AvatarBodyUpper { get { return _syncAvatarBodyUpper; } }
        public int AvatarBodyLower { get { return _syncAvatarBodyLower; } }
        public int AvatarWaist { get { return _syncAvatarWaist; } }
        public int AvatarBack { get { return _syncAvatarBack; } }
        public int CurrnetWeaponState { get { return _syncWeaponState; } }

        /// <summary>
        /// Sets the handler of one MiscAck sub-code (a later one replaces it).
        /// </summary>
        public void SetMiscAckHandler(PlayerInfoRPC_MiscAck subCode, Action<long[], string> handler)
        {
            _miscAckHandlers[(int)subCode] = handler;
        }

        public override void RPC_FromServer_AssurePlayerEntity()
        {
            IsMainPlayer = true;
            SyncView.MainPlayer = this;
        }

        public override void RPC_FromServer_InitDone()
        {
            IsInitDone = true;
        }

        public override void RPC_FromServer_MiscAck(int subCode, long[] args, string jsonData)
        {
            Action<long[], string> handler;
            if (_miscAckHandlers.TryGetValue(subCode, out handler) && handler != null)
            {
                handler(args, jsonData);
            }
            else
            {
                CommonLogger.Warn("[PlayerInfo.RPC_FromServer_MiscAck] no handler for " + (PlayerInfoRPC_MiscAck)subCode);
            }
        }

        /// <summary>
        /// Sends PlayerInfoRPC.MiscCmd with its sub-code, number arguments and JSON text.
        /// </summary>
        private void SendRPCMiscCmd(PlayerInfoRPC_MiscCmd subCode, long[] args, string jsonData)
        {
            SendRPC((byte)PlayerInfoRPC.MiscCmd, (int)subCode, args ?? new long[0], jsonData ?? string.Empty);
        }

        public void SendRPCUpdateTargetPosition(Vector3 position, Vector3 targetPosition, Vector3 faceTo)
        {
            SendRPC((byte)PlayerInfoRPC.UpdateTargetPosition, position, targetPosition, faceTo);
        }

        public void SendRPCSendGMCommand(string command)
        {
            SendRPC((byte)PlayerInfoRPC.SendGMCommand, command);
        }

        public void SendRPCVersionCheck(string versionID, string fixVersionID)
        {
            Dictionary<string, object> versions = new Dictionary<string, object>();
            versions["VersionID"] = versionID;
            versions["FixVersionID"] = fixVersionID;
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.VersionCheck, null, NormalDictCodec.Encode(versions));
        }

        public void SendRPCGetValue(string key)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.PlayerGetValue, null, key);
        }

        public void SendRPCQuest(long[] args, string jsonData)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.Quest, args, jsonData);
        }
    }
}
