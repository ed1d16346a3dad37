/*
 * Three center display states; CPSetOff is 0, so it is the default.
 */
namespace OBDATEC
{
    public enum CenterDisplayType
    {
        CPSetOff,
        CPSetBuy,
        CPSetSell
    }
}
