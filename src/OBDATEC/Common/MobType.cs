/*
 * Mob categories with explicit values 0 to 4; General is 0 and so the default.
 */
namespace OBDATEC.Common
{
    public enum MobType
    {
        General = 0,
        Unusual = 1,
        Boss = 2,
        TreasureChest = 3,
        Invisible = 4,
    }
}
