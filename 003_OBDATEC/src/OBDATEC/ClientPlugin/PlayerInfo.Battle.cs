using OBDATEC.Protocol.EntityBase;

namespace OBDATEC.ClientPlugin
{
    /// <summary>
    /// The party screens' side of the match answers: the party root (UIMissionPartyRootContriller)
    /// and the party list and members (MainUIMediator's events) follow what PlayerInfo.Match.cs
    /// keeps, and the raid screens get the boss's HP.
    /// </summary>
    public partial class PlayerInfo
    {
        /// <summary>
        /// Sets the handlers of the match answers; the main player's setup calls it (after
        /// SetTownHandlers, whose value answers carry the raid boss's HP).
        /// </summary>
        private void SetBattleHandlers()
        {
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.GetMatchedMembers, (args, matchData) =>
            {
                OnMatchedMembers(args, matchData);
                if (UIMissionPartyRootContriller.Instance != null)
                {
                    UIMissionPartyRootContriller.Instance.TurnOn(matchData, PartyUIType.AutoParty);
                }
            });
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.MatchedMemberSetReady, (args, memberName) =>
            {
                OnMatchedMemberSetReady(args, memberName);
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnPartyMemberSetReady(memberName, args[0]);
            });
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.MatchDataClear, (args, jsonData) =>
            {
                OnMatchDataClear(args, jsonData);
                if (UIMissionPartyRootContriller.Instance != null)
                {
                    UIMissionPartyRootContriller.Instance.TurnOff(PartyUIType.AutoParty);
                }
            });
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.SuccessIntoMatch, (args, text) =>
            {
                if (UIMissionPartyRootContriller.Instance != null)
                {
                    UIMissionPartyRootContriller.Instance.SuccessIntoMatch(args, text);
                }
            });
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.MatchStartQuestCountDown, (args, text) =>
            {
                if (UIMissionPartyRootContriller.Instance != null)
                {
                    UIMissionPartyRootContriller.Instance.OnMatchStartQuestCountDown();
                }
            });
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.OnGetMatchData, (args, partyData) =>
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnGetPartyMissionData(partyData);
            });
        }
    }
}
