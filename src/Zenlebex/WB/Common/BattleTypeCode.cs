namespace Zenlebex.WB.Common
{
    /// <summary>
    /// A quest's kind of battle, as the scene table's QuestBehavior column holds it.
    /// </summary>
    public enum BattleTypeCode
    {
        /// <summary>
        /// The raid (world) boss, fought with tickets or free plays.
        /// </summary>
        RaidBoss = 7,
    }
}
