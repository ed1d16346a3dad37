/*
 * Tween direction: Addition is 0, the default, and Subtraction 1.
 */
namespace OBDATEC
{
    public enum TweenIndex
    {
        Addition,
        Subtraction
    }
}
