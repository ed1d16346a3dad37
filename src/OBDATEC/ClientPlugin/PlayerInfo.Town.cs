using OBDATEC.Protocol.EntityBase;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The town's answers on the player: the values the post-load sequence waits for.
    /// </summary>
    public partial class PlayerInfo
    {
        /// <summary>
        /// Sets the handler of the value answers; the main player's setup calls it.
        /// </summary>
        private void SetTownHandlers()
        {
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.PlayerGetValue, OnPlayerGetValue);
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.CurrentAllBillboardScore, OnAllBillboardScore);
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.QuestComplete, OnQuestComplete);
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.ReadyTeleport, OnReadyTeleport);
        }

        /// <summary>
        /// The server's answer to the channel menu request (RequestMenu2 first in the numbers): the
        /// servers and channels, which the server and channel picker shows.
        /// </summary>
        private void OnReadyTeleport(long[] args, string json)
        {
            if (args != null && args.Length > 0 && args[0] == (long)OBDATEC.Common.TeleportCmdIndex.RequestMenu2)
            {
                UIChangeServer.Instance.TurnOn(json);
            }
        }

        /// <summary>
        /// Whether the server has reported the quest complete (QuestComplete: quest ID first).
        /// </summary>
        public bool IsFinishedNormal(int questID)
        {
            return _finishedQuests.Contains(questID);
        }

        /// <summary>
        /// The player's rank on each billboard type (CurrentAllBillboardScore: type and rank pairs).
        /// </summary>
        private System.Collections.Generic.Dictionary<int, int> _billboardRanks = new System.Collections.Generic.Dictionary<int, int>();

        private void OnAllBillboardScore(long[] args, string data)
        {
            _billboardRanks.Clear();
            for (int i = 0; args != null && i + 1 < args.Length; i += 2)
            {
                _billboardRanks[(int)args[i]] = (int)args[i + 1];
            }
            MainUIMediator.Instance.OnAllBillboardDataReceived();
        }

        /// <summary>
        /// The rank on the billboard type, or -1 while the player has none there.
        /// </summary>
        public int GetCurrentRank(int type)
        {
            int rank;
            return _billboardRanks.TryGetValue(type, out rank) ? rank : -1;
        }

        /// <summary>
        /// A value the client asked for (SendRPCGetValue) or a check's result (SendRPCVersionCheck):
        /// the key in the text, the value first in the numbers. UIRootUtility polls AvatarHelper for
        /// them; every value is kept by its key (GetCurPropVal); "Fragment" (the memory fragments) also
        /// goes to the hub, "PlayerGuildRank" (the class's place) to the class page.
        /// </summary>
        private void OnPlayerGetValue(long[] args, string key)
        {
            if (args == null || args.Length == 0)
            {
                return;
            }
            SetCurPropVal(key, args[0]);
            switch (key)
            {
                case "NextGuideQuestID":
                    AvatarHelper.Instance.NextGuideSceneGroupID = (int)args[0];
                    break;
                case "Fragment":
                    BasePlayerInfoMediator<MainUIMediator>.Instance.ReceiveUpdateFragment((int)args[0]);
                    break;
                case "PlayerGuildRank":
                    BasePlayerInfoMediator<MainUIMediator>.Instance.OnTodayRankUpdate((int)args[0]);
                    break;
                case "VersionResult":
                    AvatarHelper.Instance.VersionResult = (int)args[0];
                    break;
                case "RaidFreeTicket":
                    AvatarHelper.Instance.RaidFreeTicket = (int)args[0];
                    BasePlayerInfoMediator<MainUIMediator>.Instance.OnRaidFreeTicketUpdate(AvatarHelper.Instance.RaidFreeTicket);
                    break;
                case "RaidBossHp":
                    AvatarHelper.Instance.RaidBossHp = (int)args[0];
                    AvatarHelper.Instance.RaidBossHpMax = args.Length > 1 ? (int)args[1] : 0;
                    BasePlayerInfoMediator<MainUIMediator>.Instance.OnRaidBossHPUpdate(AvatarHelper.Instance.RaidBossHp, AvatarHelper.Instance.RaidBossHpMax);
                    break;
            }
        }
    }
}
