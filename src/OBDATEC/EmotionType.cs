/*
 * Origin is 0; Special1 to Special8 take 1 to 8.
 */
namespace OBDATEC
{
    public enum EmotionType
    {
        Origin,
        Special1,
        Special2,
        Special3,
        Special4,
        Special5,
        Special6,
        Special7,
        Special8
    }
}
