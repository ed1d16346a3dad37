/*
 * Model for the boss raid ranking tab. It reads rank-subtype rows of the boss billboard with no
 * extra condition, and marks the first row whose range contains the player's billboard rank or
 * percent.
 */
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{
    using BSD = SystemRewardData.SystemRewardSystemType;
    using SRST = SystemRewardData.RewardSubType;

	public class RewardModelRaidRank : RewardModel
    {
        /// <summary>
        /// Kept across all cells by ref in RewardModelHelper, so once a cell matches, the remaining
        /// cells stay unmarked.
        /// </summary>
        private bool _isCompareFinished;

        protected override void ExecuteCustomAction(RewardModelCell modelCell, SystemRewardData rewardData, PlayerInfo info)
        {
            // The row's SubTypeParam selects the check rule, and its start and end values act as
            // the range bounds.
            var checkParam = new RewardCheckParam(rewardData.SubTypeParam, info.BillboardRank, info.BillboardPersent, rewardData.RangeStartValue, rewardData.RangeEndValue);
            RewardModelHelper.CheckRewardCompletionStatus(checkParam.CheckType, ref this._isCompareFinished, modelCell, checkParam);
        }

        protected override string GetRewardSubTitleLocalizeID()
        {
            return Localization.Get("946");
        }

        protected override RewardListParam GetRewardListParam()
        {
            RewardListParam rewardListParm = new RewardListParam()
            { RewardUIType = RewardUIType.BossRank, BillboardType = BSD.BossBilboard, RankType = SRST.RankReward, SubCondition = (RewardConditionType)(-1) };
            return rewardListParm;
        }

        protected override RewardInitParam GetRewardInitParam()
        {
            RewardInitParam initParam = new RewardInitParam()
            {
                RewardType = (int)RewardUIType.BossRank,
                RewardTitle = Localization.Get("947"),
                RewardContent = Localization.Get("949"),
                RewardCronJobKey = RewardModel._finalizeBossRaid
            };
            return initParam;
        }
    }
}
