// Stand-in for the game server's part of the menus (not part of the game's scripts): the GM level
// the player enters the game with, as the server's operators have given it to the account
// (EventCode.GmLevelInfo: the level, 0 for none; for a GM the names of the command sets the GM
// window offers, as a list), the command sets the window's buttons run ("cmd_set <name>"), and
// the check that GM commands come from a GM account.
using System;
using System.Collections.Generic;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;

namespace GameServerStandIn
{
    public class Menus
    {
        /// <summary>
        /// GM levels by account name; an account not named has none. Only the operators (a test)
        /// give them.
        /// </summary>
        public readonly Dictionary<string, int> GmLevels = new Dictionary<string, int>();

        /// <summary>
        /// Command sets by name: the GM command lines "cmd_set <name>" runs in turn. Only the
        /// operators (a test) make them.
        /// </summary>
        public readonly Dictionary<string, string[]> CommandSets = new Dictionary<string, string[]>();

        public static Menus Register(GameServer server)
        {
            Menus menus = new Menus();
            Action<GameServer.Client, object[]> next;
            server.PlayerRPCs.TryGetValue(PlayerInfoRPC.SendGMCommand, out next);
            server.PlayerRPCs[PlayerInfoRPC.SendGMCommand] = (client, args) =>
            {
                // GM commands (a set or a single one) run only for a GM.
                int level;
                if (!menus.GmLevels.TryGetValue(client.Account.Name, out level) || level <= 0)
                {
                    return;
                }
                string line = args.Length > 0 ? args[0] as string : null;
                string[] set;
                if (line == null || !line.StartsWith("cmd_set ") || !menus.CommandSets.TryGetValue(line.Substring(8), out set))
                {
                    next(client, args);
                    return;
                }
                foreach (string command in set)
                {
                    next(client, new object[] { command });
                }
            };
            return menus;
        }

        /// <summary>
        /// Tells the client entering the game its account's GM level (EventCode.GmLevelInfo, before
        /// the first scene): the level, 0 for none; for a GM the names of the command sets, as a list.
        /// </summary>
        public void SendGmLevel(GameServer.Client client)
        {
            int level;
            GmLevels.TryGetValue(client.Account.Name, out level);
            List<object> sets = level > 0 ? new List<object>(CommandSets.Keys) : new List<object>();
            client.SendLoginEvent(EventCode.GmLevelInfo, level, NormalListCodec.Encode(sets), null);
        }
    }
}
