/*
 * Model for the RP ranking tab. It loads billboard rows of the rank subtype with no extra
 * condition, and marks the first one whose range holds the player's billboard rank or percent.
 */
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{
    using BSD = SystemRewardData.SystemRewardSystemType;
    using SRST = SystemRewardData.RewardSubType;

    public class RewardModelRPRank : RewardModel
    {
        /// <summary>
        /// Passed by ref to RewardModelHelper for every cell of this model, so after one cell
        /// matches, no later cell is marked.
        /// </summary>
        private bool _isCompareFinished;

        protected override void ExecuteCustomAction(RewardModelCell modelCell, SystemRewardData rewardData, PlayerInfo info)
        {
            // The row's SubTypeParam picks the check rule, and its start and end values become the
            // range bounds.
            var checkParam = new RewardCheckParam(rewardData.SubTypeParam, info.BillboardRank, info.BillboardPersent, rewardData.RangeStartValue, rewardData.RangeEndValue);
            RewardModelHelper.CheckRewardCompletionStatus(checkParam.CheckType, ref this._isCompareFinished, modelCell, checkParam);
        }

        protected override string GetRewardSubTitleLocalizeID()
        {
            return Localization.Get("930");
        }

        protected override RewardListParam GetRewardListParam()
        {
            RewardListParam rewardListParm = new RewardListParam()
            { RewardUIType = RewardUIType.RPRank, BillboardType = BSD.Billboard, RankType = SRST.RankReward, SubCondition = (RewardConditionType)(-1) };
            return rewardListParm;
        }

        protected override RewardInitParam GetRewardInitParam()
        {
            RewardInitParam initParam = new RewardInitParam()
            {
                RewardType = (int)RewardUIType.RPRank,
                RewardTitle = Localization.Get("926"),
                RewardContent = Localization.Get("924"),
                RewardCronJobKey = RewardModel._finalizeNewBillboard
            };
            return initParam;
        }
    }
}
