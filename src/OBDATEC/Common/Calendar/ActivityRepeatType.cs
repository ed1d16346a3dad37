/*
 * Byte-backed calendar repeat modes starting at 1, so a zero value names no mode.
 */
namespace OBDATEC.Common.Calendar
{
    public enum ActivityRepeatType : byte
    {
        OnceOnly = 1,
        IntervalRepeatly = 2,
        RepeatAnnually = 3,
        RepeatMonthly = 4,
    }
}
