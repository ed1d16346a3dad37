/*
 * The client's player entity: it exposes the synced player fields as properties, handles the
 * server's calls on this entity, and wraps each client request in a SendRPC call under a
 * PlayerInfoRPC code. Requests without a code of their own go through the SendRPCMiscCmd
 * overloads. These send PlayerInfoRPC.MiscCmd with a sub-code, a long array and a text field,
 * turning a null array into an empty one and null text into an empty string. Replies come back as
 * MiscAck with a sub-code, which RPC_FromServer_MiscAck looks up in _miscAckHandlers. That table
 * is filled when the server calls RPC_FromServer_AssurePlayerEntity, and a MiscAck whose sub-code
 * has no handler is logged as a warning and dropped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework.Logging;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The client's player entity: its synced props, the server's calls on it, and the SendRPC*
    /// wrappers that send the client's calls under their PlayerInfoRPC / PlayerInfoRPC_MiscCmd codes.
    /// Partial, so that each slice adds the wrappers and answers its own files call (the item calls
    /// are in PlayerInfo.Inventory.cs).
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

        /// <summary>
        /// Each property below returns the synced field of the same name. PlayerLevel is the only
        /// one with a setter, and it writes that field locally without sending anything.
        /// </summary>
        public string PlayerName { get { return _syncPlayerName; } }
        public int PlayerClass { get { return _syncPlayerClass; } }
        public int PlayerGender { get { return _syncPlayerGender; } }
        public int PlayerLevel { get { return _syncPlayerLevel; } set { _syncPlayerLevel = value; } }
        public int PlayerWeapon { get { return _syncPlayerWeapon; } }
        public int PlayerFaceStyle { get { return _syncPlayerFaceStyle; } }
        public int PlayerSkinColor { get { return _syncPlayerSkinColor; } }
        public float PlayerSkinIntensity { get { return _syncPlayerSkinIntensity; } }
        public int PlayerHairStyle { get { return _syncPlayerHairStyle; } }
        /// <summary>
        /// Builds a new Color from the three synced components on each read, and Unity's
        /// three-argument constructor sets alpha to 1.
        /// </summary>
        public Color PlayerHairColor { get { return new Color(_syncPlayerHairColorR, _syncPlayerHairColorG, _syncPlayerHairColorB); } }
        public int DeadFlag { get { return _syncDeadFlag; } }
        public int RebornLimit { get { return _syncRebornLimit; } }
        public string GuildName { get { return _syncGuildName; } }
        public int AvatarHeadWear { get { return _syncAvatarHeadWear; } }
        public int AvatarBodyUpper { get { return _syncAvatarBodyUpper; } }
        public int AvatarBodyLower { get { return _syncAvatarBodyLower; } }
        public int AvatarWaist { get { return _syncAvatarWaist; } }
        public int AvatarBack { get { return _syncAvatarBack; } }
        /// <summary>
        /// This synced state is what RPC_FromServer_InitDone passes to AvatarManager.
        /// </summary>
        public int CurrnetWeaponState { get { return _syncWeaponState; } }

        /// <summary>
        /// Sets the handler of one MiscAck sub-code (a later one replaces it).
        /// </summary>
        public void SetMiscAckHandler(PlayerInfoRPC_MiscAck subCode, Action<long[], string> handler)
        {
            // The key is the sub-code as an int, the same form RPC_FromServer_MiscAck receives.
            // Assigning through the indexer replaces an existing entry where Add would throw.
            _miscAckHandlers[(int)subCode] = handler;
        }

        /// <summary>
        /// The server's call that makes this entity the client's own player. It installs every
        /// feature's MiscAck handlers and then spawns the main player object.
        /// </summary>
        public override void RPC_FromServer_AssurePlayerEntity()
        {
            IsMainPlayer = true;
            // Set before the handler setup and the spawn, so anything they reach through
            // SyncView.MainPlayer already sees this entity.
            SyncView.MainPlayer = this;
            // Each Set*Handlers call fills _miscAckHandlers for one feature. A sub-code set twice
            // keeps the later handler, and if the server sends this call again the handlers are
            // set again.
            SetTownHandlers();
            SetBattleHandlers();
            SetShopHandlers();
            SetSkillHandlers();
            SetGuildHandlers();
            SetStatusHandlers();
            SetGrowthHandlers();
            SetDailyHandlers();
            SetTradeHandlers();
            // Runs after all nine handler sets, so from here on the sub-codes they cover are
            // dispatched instead of logged.
            SpawnerManager.Instance.CreateMainPlayer(this);
        }

        public override void RPC_FromServer_InitDone()
        {
            // The flag is raised before the mediators are told, so anything they check during
            // OwnerInitDone sees IsInitDone as true.
            IsInitDone = true;
            PlayerInfoMediatorManager.OwnerInitDone();
            // The avatar is set up from the synced weapon state and from the position text that
            // AvatarManager builds for this player.
            AvatarManager.Instance.OnServerSetupFinished(CurrnetWeaponState, AvatarManager.Instance.GetAvatarPosDataString(this), this);
        }

        public override void RPC_FromServer_MiscAck(int subCode, long[] args, string jsonData)
        {
            Action<long[], string> handler;
            // A sub-code with no entry, or one set to null through SetMiscAckHandler, falls
            // through to the warning. The reply is dropped and nothing is thrown.
            if (_miscAckHandlers.TryGetValue(subCode, out handler) && handler != null)
            {
                handler(args, jsonData);
            }
            else
            {
                // Casting back to the enum logs the sub-code's name when it is defined, and the
                // bare number otherwise; an unknown 999 logs as 999.
                CommonLogger.Warn("[PlayerInfo.RPC_FromServer_MiscAck] no handler for " + (PlayerInfoRPC_MiscAck)subCode);
            }
        }

        /// <summary>
        /// Sends PlayerInfoRPC.MiscCmd with its sub-code, number arguments and JSON text.
        /// </summary>
        private void SendRPCMiscCmd(PlayerInfoRPC_MiscCmd subCode, long[] args, string jsonData)
        {
            // Null args and null text are replaced here, so the server gets an array and a string
            // for all three parameters, e.g. a text-only call sends an empty array plus its text.
            SendRPC((byte)PlayerInfoRPC.MiscCmd, (int)subCode, args ?? new long[0], jsonData ?? string.Empty);
        }

        /// <summary>
        /// Params overload: SendRPCMiscCmd(code, 3, 7) sends {3, 7} with empty text, and a call
        /// with only the sub-code sends an empty array. Int arguments widen to long.
        /// </summary>
        private void SendRPCMiscCmd(PlayerInfoRPC_MiscCmd subCode, params long[] args)
        {
            SendRPCMiscCmd(subCode, args, string.Empty);
        }

        /// <summary>
        /// Text-only overload. The null args it passes becomes an empty array in the
        /// three-parameter overload.
        /// </summary>
        private void SendRPCMiscCmd(PlayerInfoRPC_MiscCmd subCode, string jsonData)
        {
            SendRPCMiscCmd(subCode, null, jsonData);
        }

        // ---- calls of their own (PlayerInfoRPC 1 to 29) ----

        public void SendRPCUpdateTargetPosition(Vector3 position, Vector3 targetPosition, Vector3 faceTo)
        {
            SendRPC((byte)PlayerInfoRPC.UpdateTargetPosition, position, targetPosition, faceTo);
        }

        public void SendRPCSendGMCommand(string command)
        {
            SendRPC((byte)PlayerInfoRPC.SendGMCommand, command);
        }

        public void SendRPCCreateInstance(int sceneMainID)
        {
            SendRPC((byte)PlayerInfoRPC.CreateInstance, sceneMainID);
        }

        public void SendRPCAvatarEquipOperation(int command, string equipPos, int itemPos)
        {
            SendRPC((byte)PlayerInfoRPC.AvatarOperation, command, equipPos, itemPos);
        }

        public void SendRPCSubAvatarEquipOperation(int command, string equipPos, string subPos, int itemPos)
        {
            SendRPC((byte)PlayerInfoRPC.SubAvatarOperation, command, equipPos, subPos, itemPos);
        }

        public void SendRPCTransactionSubmit(bool isSubmit, string traderName)
        {
            // Under TradeSubmit, isSubmit goes as true to submit and false to withdraw, with the
            // trader's name as the second parameter.
            SendRPC((byte)PlayerInfoRPC.TradeSubmit, isSubmit, traderName);
        }

        public void SendRPCTransactionConfirm(string traderName)
        {
            SendRPC((byte)PlayerInfoRPC.TradeConfirm, traderName);
        }

        /// <summary>
        /// A store receipt for the server to verify (NormalDictCodec text: Data, Count, DeviceType).
        /// </summary>
        public void SendRPCPurchase(string receipt, int count, string deviceType)
        {
            // The three values go as one NormalDictCodec text argument rather than as separate RPC
            // parameters. Count is stored as an int and DeviceType as a string.
            Dictionary<string, object> purchase = new Dictionary<string, object>();
            purchase["Data"] = receipt;
            purchase["Count"] = count;
            purchase["DeviceType"] = deviceType;
            SendRPC((byte)PlayerInfoRPC.ReceivePurchase, NormalDictCodec.Encode(purchase));
        }

        /// <summary>
        /// A cached purchase sent again until the server has verified it (KakinMediator's cache;
        /// NormalDictCodec text: ProductID, Data, DeviceType, Guid, Price).
        /// </summary>
        public void SendRPCPurchaseAll(string productID, string data, int deviceType, Guid guid, string price)
        {
            // Shares the ReceivePurchase code with SendRPCPurchase but uses a different key set.
            // Here DeviceType is an int and the Guid goes in its standard hyphenated string form.
            Dictionary<string, object> purchase = new Dictionary<string, object>();
            purchase["ProductID"] = productID;
            purchase["Data"] = data;
            purchase["DeviceType"] = deviceType;
            purchase["Guid"] = guid.ToString();
            purchase["Price"] = price;
            SendRPC((byte)PlayerInfoRPC.ReceivePurchase, NormalDictCodec.Encode(purchase));
        }

        public void SendRPCCheckRaidPointReward()
        {
            SendRPC((byte)PlayerInfoRPC.CheckRaidPointReward);
        }

        public void SendRPCSeacch(string playerName)
        {
            SendRPC((byte)PlayerInfoRPC.SearchPeople, playerName);
        }

        public void SendRPCPeopleView(string playerName)
        {
            SendRPC((byte)PlayerInfoRPC.PeopleViewFromClinet, playerName);
        }

        public void SendRPCGetMood(string playerName)
        {
            SendRPC((byte)PlayerInfoRPC.GetMood, playerName);
        }

        // ---- sub-commands of PlayerInfoRPC.MiscCmd ----

        public void SendRPCLearnSkill(int skillID)
        {
            // The skill ID widens into the params array, so skill 12 sends args {12} with empty
            // text.
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.SkillLearn, skillID);
        }

        public void SendRPCSlotSkill(int slotID, int skillID)
        {
            // Argument order is the contract: args[0] is the slot and args[1] the skill, e.g. slot
            // 2 with skill 12 gives {2, 12}.
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.SkillSlot, slotID, skillID);
        }

        public void SendRPCSlotItem(int slotID, int itemID, int itemPos)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.ItemSlot, slotID, itemID, itemPos);
        }

        public void SendRPCStoreShop(int storeID, int itemID, int count)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.StoreShop, storeID, itemID, count);
        }

        public void SendRPCStoreSell(long[] items)
        {
            // The caller's array is sent unchanged, and a null array becomes an empty one further
            // down.
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.StoreSell, items, string.Empty);
        }

        public void SendRPCLearning(long[] args, string jsonData)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.Learning, args, jsonData);
        }

        /// <summary>
        /// Learning action 4: take up the mastery family.
        /// </summary>
        public void SendRPCAssignLearning(int familyID)
        {
            // Sends {4, familyID} under the Learning sub-code, the same sub-code SendRPCLearning
            // sends with caller-built arguments.
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.Learning, 4, familyID);
        }

        /// <summary>
        /// Quest action 5: give the quest up (as the party screen sends it).
        /// </summary>
        public void SendRPCGiveUp()
        {
            // Goes through SendRPCQuest, so it sends the Quest sub-code with args {5} and empty
            // text.
            SendRPCQuest(new long[] { 5 }, string.Empty);
        }

        /// <summary>
        /// The parties open for the quests (OnGetMatchData answers): the screen's state, then the quests.
        /// </summary>
        public void SendRPCToGetQuestPartyList(MissionStateIndex state, List<int> questIDs, string jsonData)
        {
            // args[0] is the state as a long, followed by one entry per quest ID in list order. A
            // state s with quests 101 and 102 gives {s, 101, 102}, and a null list sends only {s}.
            List<long> args = new List<long>();
            args.Add((long)state);
            if (questIDs != null)
            {
                questIDs.ForEach(id => args.Add(id));
            }
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.Quest, args.ToArray(), jsonData);
        }

        public void SendRPCTeam(long[] args, string jsonData)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.TeamCmd, args, jsonData);
        }

        public void SendRPCTransactionUpdate(long[] items, string traderName)
        {
            // The trader's name travels in the text field, not as JSON. The item array is passed
            // through unchanged.
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.TradeUpdate, items, traderName);
        }

        public void SendRPCTransactionCancel(string traderName)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.TradeCancel, traderName);
        }

        public void SendRPCTransactionMoneyUpdate(int money, string traderName)
        {
            // The amount goes as a one-element array, so 500 sends {500} with the trader's name as
            // text.
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.TradeMoneyUpdate, new long[] { money }, traderName);
        }

        public void SendRPCGuildCreate(string guildName)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.GuildCreate, guildName);
        }

        public void SendRPCGuildAppliableRetrieve()
        {
            // With no numbers and no text, this resolves to the params overload and sends an empty
            // array with empty text.
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.GuildAppliableRetrieve);
        }

        public void SendRPCGuildApply(string guildName)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.GuildApply, guildName);
        }

        public void SendRPCGuildLeave()
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.GuildLeave);
        }

        public void SendRPCGuildEditApplySetting(global::Protocol.GuildApplySetting setting)
        {
            // The enum goes as its underlying number, the only element of args.
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.GuildEditApplySetting, (long)setting);
        }

        public void SendRPCGuildEditDescription(string description)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.GuildEditDescription, description);
        }

        public void SendRPCGuildGetApplier()
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.GuildGetApplier);
        }

        public void SendRPCGuildReplyApply(int accept, string playerName)
        {
            // accept is the only number, and the applicant's name travels in the text field.
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.GuildReplyApply, new long[] { accept }, playerName);
        }

        public void SendRPCGuildSetPosition(int position, string playerName)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.GuildSetPosition, new long[] { position }, playerName);
        }

        public void SendRPCGuildGetTotalRP()
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.GuildGetTotalRP);
        }

        public void SendRPCGuildGetMessage()
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.GuildGetMsg);
        }

        public void SendRPCGuildSendMessage(string message)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.GuildSendMsg, message);
        }

        public void SendRPCGuildEditTopMessage(string message)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.GuildEditTopMessage, message);
        }

        public void SendRPCGuildKickOut(string playerName)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.GuildKick, playerName);
        }

        public void SendRPCExmemory(int pieceType)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.Exmemory, pieceType);
        }

        public void SendRPCGetBillboardData(global::Protocol.BillBoardType type)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.BillboardData, (long)type);
        }

        public void SendRPCGetNewBillboardData(global::Protocol.BillBoardType type)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.NewBillboardData, (long)type);
        }

        public void SendRPCCurrentRankForBillboardGet(global::Protocol.BillBoardType type)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.CurrentRankForBillboard, (long)type);
        }

        public void SendRPCGetAllBillboardScoreData()
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.CurrentAllBillboardScore);
        }

        /// <summary>
        /// Moves to another server's channel.
        /// </summary>
        public void SendRPCRequestTeleport(string serverName, int channelIndex)
        {
            // args[0] selects the teleport action and args[1] the channel, and the server name
            // travels as text. SendRPCRequestTeleportMenu uses the same sub-code with only its
            // action number.
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.TeleportCmd, new long[] { (long)TeleportCmdIndex.RequestTeleport, channelIndex }, serverName);
        }

        /// <summary>
        /// Asks for the servers and channels to move to.
        /// </summary>
        public void SendRPCRequestTeleportMenu()
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.TeleportCmd, (long)TeleportCmdIndex.RequestMenu);
        }

        public void SendRPCEdit(string mood)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.EditMoodMsg, mood);
        }

        public void SendRPCMallVersionCheck(long version)
        {
            // The version is already a long, so it goes straight into the params array.
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.MallVersionCheck, version);
        }

        public void SendRPCBaitoStart()
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.BaitoStart);
        }

        public void SendRPCBaitoResult(int itemAmount, int maxCombo)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.BaitoResult, itemAmount, maxCombo);
        }

        public void SendRPCTryGetReward(int taskID, DailyQuestData.DailyQuestType dailyType)
        {
            // Sends {taskID, dailyType}, with the daily type as its underlying number.
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.DailyQuestGetRewardRequire, taskID, (long)dailyType);
        }

        public void SendRPCSetMatchReady(MatchReadyState state, string jsonData)
        {
            // The ready state is the only number, and the caller's JSON goes in the text field.
            // SendRPCSetMatchStartQuest sends the same shape under its own sub-code.
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.SetMatchReady, new long[] { (long)state }, jsonData);
        }

        public void SendRPCSetMatchStartQuest(MatchReadyState state, string jsonData)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.SetMatchStartQuest, new long[] { (long)state }, jsonData);
        }

        public void SendRPCAwakeUpdate(int vertexID, int uid)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.AwakeCmd, vertexID, uid);
        }

        public void SendRPCGetRaidBossHp(int sceneMainID)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.GetRaidBossHp, sceneMainID);
        }

        public void SendRPCGetRaidBossFreeTicket(int sceneMainID)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.GetRaidBossFreeTicket, sceneMainID);
        }

        public void SendRPCGMReport(string report)
        {
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.CustomerServiceReport, report);
        }

        public void SendRPCVersionCheck(string versionID, string fixVersionID)
        {
            Dictionary<string, object> versions = new Dictionary<string, object>();
            versions["VersionID"] = versionID;
            versions["FixVersionID"] = fixVersionID;
            // As in the purchase calls, the strings go as NormalDictCodec text. Here that text
            // fills MiscCmd's text field, and the null args becomes an empty array.
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.VersionCheck, null, NormalDictCodec.Encode(versions));
        }

        public void SendRPCGetValue(string key)
        {
            // The key alone goes in the text field, and the null args is sent as an empty array.
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.PlayerGetValue, null, key);
        }

        public void SendRPCQuest(long[] args, string jsonData)
        {
            // SendRPCGiveUp routes through here. SendRPCToGetQuestPartyList builds its Quest
            // arguments itself but ends in the same call shape.
            SendRPCMiscCmd(PlayerInfoRPC_MiscCmd.Quest, args, jsonData);
        }
    }
}
