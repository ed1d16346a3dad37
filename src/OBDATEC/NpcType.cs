/*
 * Seventeen NPC kinds with consecutive values from 50099983 for Teach to 50099999 for Raid. A new
 * member must take a value distinct from these, or two kinds would compare equal.
 */
namespace OBDATEC
{
    public enum NpcType
    {
        Teach = 50099983,
        StoreBig = 50099984,
        PVP = 50099985,
        Work = 50099986,
        Activities = 50099987,
        Exchant = 50099988,
        Investigate = 50099989,
        Dormitory = 50099990,
        Manufacture = 50099991,
        Guild = 50099992,
        Training = 50099993,
        Reforge = 50099994,
        OffLineSell = 50099995,
        Cosmetology = 50099996,
        StoreSmall = 50099997,
        Mission = 50099998,
        Raid = 50099999,
    }
}
