namespace OBDATEC
{
    /// <summary>
    /// Names for the numbers of the mob table's columns.
    /// </summary>
    public static class ObjectDictionary
    {
        /// <summary>
        /// MobMainData.Faction: 0 a hostile mob, 1 an accompanying NPC, 2 an interactive one (as
        /// RelationType and UITargetHPBar read them); 3 takes no side.
        /// </summary>
        public enum FACTION_LIST
        {
            Hostile = 0,
            Friendly = 1,
            Interactive = 2,
            Neutral = 3,
        }
    }
}
