/*
 * Time units from largest to smallest, Days 0 to Seconds 3.
 */
namespace OBDATEC
{
    public enum TimeType
    {
        Days,
        Hours,
        Minutes,
        Seconds
    }
}
