using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC.Protocol.EntityBase
{
    /// <summary>
    /// The player's skill cast in a quest map: the skill and the target actor.
    /// </summary>
    public abstract partial class PlayerInfoBase<TPeer, TView>
    {
        [EntityRPC(ID = (byte)PlayerInfoRPC.CastSkill)]
        protected void RPC_ToServer_CastSkill(int skillID, int targetActorID)
        {
        }
    }
}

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
        /// The stand paintings MapViewInfo plays around a mission: at its start or its end.
        /// </summary>
        public enum StandPaintingTypeIndex
        {
            None,
            Start,
            Finish,
        }

        /// <summary>
        /// Scene main IDs of the quests this player has finished: kept by AvatarHelper, as the
        /// player's info is made anew on each map.
        /// </summary>
        private System.Collections.Generic.HashSet<int> _finishedQuests
        {
            get { return AvatarHelper.Instance.FinishedQuests; }
        }

        public bool IsQuestFinished(SceneMain quest)
        {
            return _finishedQuests.Contains(quest.ID);
        }

        /// <summary>
        /// The AP a scene costs: its first-time cost (when it has one) until it is finished, then
        /// its normal cost; 0 for an unknown scene.
        /// </summary>
        public int GetConsumeAP(int sceneID)
        {
            SceneMain scene;
            if (!SceneMain.Data.TryGetValue(sceneID, out scene))
            {
                return 0;
            }
            return scene.APFirstTime > 0 && !_finishedQuests.Contains(sceneID) ? scene.APFirstTime : scene.AP;
        }

        /// <summary>
        /// Whether this player may start a scene: unknown scenes fail, and a finished main-story
        /// scene cannot be repeated. The raid type is not checked on the client.
        /// </summary>
        public CreateQuestResult CanCreateQuest(int sceneID, int raidType)
        {
            SceneMain scene;
            if (!SceneMain.Data.TryGetValue(sceneID, out scene))
            {
                return CreateQuestResult.Fail;
            }
            if (scene.MissionGroup == (int)SceneMain.MissionGroupIndex.MainQuest && _finishedQuests.Contains(sceneID))
            {
                return CreateQuestResult.CannotRepeat;
            }
            return CreateQuestResult.Success;
        }

        /// <summary>
        /// A quest completed (QuestComplete: quest ID first) is finished for this player; its result,
        /// when the answer carries one, shows on the result screen.
        /// </summary>
        private void OnQuestComplete(long[] args, string result)
        {
            if (args != null && args.Length > 0)
            {
                _finishedQuests.Add((int)args[0]);
            }
            if (!string.IsNullOrEmpty(result))
            {
                Zenlebex.WB.UIMissionReward.Instance.InitBonus(LitJson.JsonMapper.ToObject(result));
                Zenlebex.WB.UIMissionReward.Instance.OpenBonus();
            }
        }

        /// <summary>
        /// Casts the skill at the target (an actor's entity ID; the server picks one when it names
        /// none).
        /// </summary>
        public void SendRPCCastSkill(int skillID, int targetActorID)
        {
            SendRPC((byte)PlayerInfoRPC.CastSkill, skillID, targetActorID);
        }

        /// <summary>
        /// Closes the NPC talk quest's panel (the mission information, OpenTalkQuest) before a
        /// quest starts.
        /// </summary>
        public void CloseTalkQuestUI()
        {
            Zenlebex.WB.UIMissionInformation.Instance.OnFinish();
        }
        /// <summary>
        /// Sets the handlers of the team and match answers (the team, TeamData, comes before the
        /// match it plays, which the party panel shows only with a team); the main player's setup calls it (after
        /// SetTownHandlers, whose value answers carry the raid boss's HP).
        /// </summary>
        private void SetBattleHandlers()
        {
            SetMiscAckHandler(PlayerInfoRPC_MiscAck.TeamAck, (args, teamData) =>
            {
                TeamData = global::Protocol.TeamData.Decode(teamData);
                UpdateTeamCallback();
            });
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
