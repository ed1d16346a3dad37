/*
 * Plain data for one reward entry: its group, icon and atlas, title, content, sub texts and two
 * display flags.
 */
namespace OBDATEC
{
    public class RewardModelCell
    {
        public int RewardGroup;
        public bool IsOpenSubRankIcon;
        public bool IsFinishedReward;
        public string RewardIcon;
        public string RewardIconAtlas;
        public string RewardTitle;
        public string RewardContent;
        public string RewardSubTitle;
        public string RewardSubContent;
    }
}
