namespace OBDATEC
{
    /// <summary>
    /// One reward of a board as its text lists it: the reward's key (a localization id or an item
    /// id) and how many.
    /// </summary>
    public class RewardData
    {
        public string RewardKey;
        public int RewardNum;

        public RewardData(string rewardKey, int rewardNum)
        {
            RewardKey = rewardKey;
            RewardNum = rewardNum;
        }
    }
}
