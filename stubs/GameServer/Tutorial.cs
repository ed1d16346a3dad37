// Stand-in for the game server's part of the tutorial (not part of the game's scripts): the role's
// tutorial state (WBAvatarData.TutorialState, listed to the role screen as role_tutorial_state)
// and the account's IsDoneTutorial are kept from what the client sends: the choice made at the role
// screen's tutorial prompt when it enters the game, and the tutorial's end. The lessons' quest
// actions are answered: the start (sent at each town entry) brings the student the talking lesson
// looks for, a lesson's reset puts the player back at the lesson's start.
using System;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;
using Zenlebex.Framework;

namespace GameServerStandIn
{
    public static class Tutorial
    {
        /// <summary>The student the talking lesson looks for (DialogPage.FaceToMobID).</summary>
        public const int Student = 50099976;

        /// <summary>Where the student stands in the town, and where a lesson starts (a guess: no table places them).</summary>
        public static readonly Vector3 StudentPosition = new Vector3(0f, 0f, 6f);
        public static readonly Vector3 LessonStart = Vector3.zero;

        /// <summary>The tutorial's last quest action each role has sent (its step as the server hears it).</summary>
        public static readonly Dictionary<WBAvatarData, MissionStateIndex> Steps = new Dictionary<WBAvatarData, MissionStateIndex>();

        /// <summary>Comes after Battle, whose quest actions it passes the others on to.</summary>
        public static void Register(GameServer server)
        {
            Action<GameServer.Client, long[], string> next;
            server.MiscCmds.TryGetValue(PlayerInfoRPC_MiscCmd.Quest, out next);
            server.MiscCmds[PlayerInfoRPC_MiscCmd.Quest] = (client, args, jsonData) =>
            {
                if (!OnQuest(client, args) && next != null)
                {
                    next(client, args, jsonData);
                }
            };
        }

        /// <summary>
        /// Entering the game with the tutorial skipped at the prompt (TutorialIndex 2) finishes the
        /// role's tutorial, so the role screen does not ask again; taking it (1) leaves it unfinished
        /// until the tutorial ends.
        /// </summary>
        public static void OnEnterGame(WBAvatarData role, byte tutorialIndex)
        {
            if (tutorialIndex == Const.TUTORIALFINISHSTATE)
            {
                role.TutorialState = Const.TUTORIALFINISHSTATE;
            }
        }

        /// <summary>
        /// The tutorial's quest actions of a role in the tutorial: the start (TutorialAcceptQuest,
        /// at each town entry) brings the student; a lesson's reset (TutorialResetPosition, the
        /// point to face, which the client turns to itself) puts the player back at the lesson's start;
        /// the end (TutorialCompleteQuest) finishes the playing role's tutorial, and the account
        /// has done it (its next new role is asked instead of sent into it). The role keeps the
        /// last action as its step. False for the other quest actions.
        /// </summary>
        private static bool OnQuest(GameServer.Client client, long[] args)
        {
            // The guided first quest's acceptance (8 with the quest's ID) is not the tutorial's.
            if (args.Length == 0 || args[0] < (long)MissionStateIndex.TutorialAcceptQuest || args[0] > (long)MissionStateIndex.TutorialResetPosition
                || args[0] == (long)MissionStateIndex.TutorialAcceptQuest && args.Length != 1)
            {
                return false;
            }
            if (client.Role == null || client.Role.TutorialState == Const.TUTORIALFINISHSTATE)
            {
                return true;
            }
            MissionStateIndex action = (MissionStateIndex)args[0];
            Steps[client.Role] = action;
            if (action == MissionStateIndex.TutorialAcceptQuest)
            {
                GameServer server = (GameServer)client.Connection.Server;
                Battle.SendMob(client, new Battle.Mob
                {
                    EntityID = server.NewEntityID(), ActorEntityID = server.NewEntityID(), MobID = Student, HP = MobMainData.Data[Student].HPMax, Position = StudentPosition,
                });
            }
            else if (action == MissionStateIndex.TutorialResetPosition)
            {
                ((GameServer)client.Connection.Server).Positions[client] = LessonStart;
                client.SendEntityRPC(client.ActorEntityID, (byte)ActorInfoRPC.ForceUpdatePosition, LessonStart);
            }
            else if (action == MissionStateIndex.TutorialCompleteQuest)
            {
                client.Role.TutorialState = Const.TUTORIALFINISHSTATE;
                client.Account.IsDoneTutorial = true;
            }
            return true;
        }
    }
}
