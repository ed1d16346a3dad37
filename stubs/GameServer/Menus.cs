// Stand-in for the game server's part of the menus (not part of the game's scripts): the GM level
// the player starts with, as the server's operators have given it to the account (MiscAck
// PlayerGetGmLevel: the level, 0 for none).
using System.Collections.Generic;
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

        public static Menus Register(GameServer server)
        {
            Menus menus = new Menus();
            server.PlayerAssured += client =>
            {
                int level;
                menus.GmLevels.TryGetValue(client.Account.Name, out level);
                client.SendMiscAck(PlayerInfoRPC_MiscAck.PlayerGetGmLevel, new long[] { level }, string.Empty);
            };
            return menus;
        }
    }
}
