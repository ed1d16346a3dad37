// Stand-in for the game server (not part of the game's scripts): the entity IDs that the quest
// instances (BattleInstance.cs) give the mobs they make.
namespace GameServerStandIn
{
    public partial class GameServer
    {
        public int NewEntityID()
        {
            return _nextEntityID++;
        }
    }
}
