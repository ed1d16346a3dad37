/*
 * Store actions: Buy is 0, the default, and Sell 1.
 */
namespace OBDATEC
{
    public enum StoreAct
    {
        Buy,
        Sell
    }
}
