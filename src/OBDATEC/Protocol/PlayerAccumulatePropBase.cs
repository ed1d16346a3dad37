using System.Collections.Generic;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// A player's accumulated currencies: the reward coin IDs and the currency key each maps to.
    /// </summary>
    public class PlayerAccumulatePropBase
    {
        public enum PropConstant
        {
            Silver = 1,
        }

        /// <summary>
        /// The currency a mall good is paid in (MallTable.CurrencyType). On the gacha page the
        /// number is also the request type the mall command sends (KakinUtility: Diamond 1,
        /// GameCoin 2, Energy 3, any other 4, ArenaPoint 6); DailyPoint is KakinDoubleBtn's 50.
        /// </summary>
        public enum CoinType
        {
            Free = 0,
            Diamond = 1,
            GameCoin = 2,
            Energy = 3,
            NormalGachaTicket = 4,
            ArenaPoint = 6,
            Bronze = 7,
            Exchange = 20,
            DailyPoint = 50,
        }

        public static Dictionary<int, string> RewardPropsMap = new Dictionary<int, string>
        {
            { (int)PropConstant.Silver, PropConstant.Silver.ToString() },
        };
    }
}
