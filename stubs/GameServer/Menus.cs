// Stand-in for the game server's part of the menus (not part of the game's scripts): the GM level
// the player starts with, read from its account (MiscAck PlayerGetGmLevel: the level, 0 for none).
using OBDATEC.Protocol.EntityBase;

namespace GameServerStandIn
{
    public static class Menus
    {
        public static void Register(GameServer server)
        {
            server.PlayerAssured += client => client.SendMiscAck(PlayerInfoRPC_MiscAck.PlayerGetGmLevel, new long[] { client.Account.GmLevel }, string.Empty);
        }
    }
}
