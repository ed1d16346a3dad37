/*
 * Four page kinds numbered 0 to 3, with Mission as the default.
 */
namespace OBDATEC
{
    public enum ElementPage
    {
        Mission,
        Party,
        RaidRule,
        RaidReward,
    }
}
