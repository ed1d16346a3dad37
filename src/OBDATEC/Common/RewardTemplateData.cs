/*
 * Reward condition and message kinds; All is -1, below every other condition value.
 */
namespace OBDATEC.Common
{
    public enum RewardConditionType
    { 
        All = -1,
        Match = 0,
        GreaterThan = 1,
        Rank = 2,
        Persent = 3,
    }

    public enum RewardMsgType
    {
        /// <summary>
        /// Each value equals the parameter count its name gives.
        /// </summary>
        NoParam = 0,
        OneParam = 1,
        TwoParam = 2,
    }
}
