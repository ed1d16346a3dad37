/*
 * A repeat switch where No is 0, so it is the default.
 */
namespace OBDATEC
{
    public enum DramaCueRepeat
    {
        No,
        Yes
    }
}
