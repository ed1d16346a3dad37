// Stand-in for the game server's part of the tutorial (not part of the game's scripts): the role's
// tutorial state (WBAvatarData.TutorialState, listed to the role screen as role_tutorial_state)
// and the account's IsDoneTutorial are kept from what the client sends: the choice made at the role
// screen's tutorial prompt when it enters the game, and the tutorial's end.
using System;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework;

namespace GameServerStandIn
{
    public static class Tutorial
    {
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
        /// The tutorial's end (TutorialCompleteQuest) finishes the playing role's tutorial, and the
        /// account has done it (its next new role is asked instead of sent into it). False for the
        /// other quest actions.
        /// </summary>
        private static bool OnQuest(GameServer.Client client, long[] args)
        {
            if (args.Length == 0 || args[0] != (long)MissionStateIndex.TutorialCompleteQuest)
            {
                return false;
            }
            if (client.Role != null)
            {
                client.Role.TutorialState = Const.TUTORIALFINISHSTATE;
                client.Account.IsDoneTutorial = true;
            }
            return true;
        }
    }
}
