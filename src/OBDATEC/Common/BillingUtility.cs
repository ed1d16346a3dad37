namespace OBDATEC.Common
{
    /// <summary>
    /// Store purchases of diamonds (DiamondTable products).
    /// </summary>
    public static class BillingUtility
    {
        /// <summary>
        /// How many times the player has bought one product in its limit's period (the month or
        /// all time, DiamondTable.BuyLimitType); the diamond list shows BuyLimit less this.
        /// </summary>
        public class ProductIDTimeGroup
        {
            public int BuyCount;
        }
    }
}
