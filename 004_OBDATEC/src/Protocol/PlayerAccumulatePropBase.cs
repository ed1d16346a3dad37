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

        public static Dictionary<int, string> RewardPropsMap = new Dictionary<int, string>
        {
            { (int)PropConstant.Silver, PropConstant.Silver.ToString() },
        };
    }
}
