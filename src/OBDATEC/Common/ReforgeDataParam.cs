/*
 * Column positions 0 to 7 for a reforge data row, with Times first.
 */
namespace OBDATEC.Common
{
    public enum ReforgeDataParam
    {
        Times = 0,
        LevelLimit,
        ItemID,
        ItemNum,
        Rate,
        ProbItemID,
        ProbItemNumAllowed,
        Money,
    }
}
