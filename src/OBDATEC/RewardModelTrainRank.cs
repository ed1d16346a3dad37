/*
 * Model for the training attack ranking tab. It takes rank-subtype rows of the attack billboard
 * with no extra condition, and marks the first row whose range covers the player's billboard rank
 * or percent.
 */
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{
    using BSD = SystemRewardData.SystemRewardSystemType;
    using SRST = SystemRewardData.RewardSubType;

    public class RewardModelTrainRank : RewardModel
    {
        /// <summary>
        /// RewardModelHelper updates this by ref across every cell, so only the first cell that
        /// matches is marked.
        /// </summary>
        private bool _isCompareFinished;

        protected override void ExecuteCustomAction(RewardModelCell modelCell, SystemRewardData rewardData, PlayerInfo info)
        {
            // SubTypeParam of the row chooses the check rule, and its start and end values serve
            // as the range bounds.
            var checkParam = new RewardCheckParam(rewardData.SubTypeParam, info.BillboardRank, info.BillboardPersent, rewardData.RangeStartValue, rewardData.RangeEndValue);
            RewardModelHelper.CheckRewardCompletionStatus(checkParam.CheckType, ref this._isCompareFinished, modelCell, checkParam);
        }

        protected override string GetRewardSubTitleLocalizeID()
        {
            return Localization.Get("931");
        }

        protected override RewardListParam GetRewardListParam()
        {
            RewardListParam rewardListParm = new RewardListParam() 
            { RewardUIType = RewardUIType.TrainAttackRank, BillboardType = BSD.AttackBilboard, RankType = SRST.RankReward, SubCondition = (RewardConditionType)(-1) };
            return rewardListParm;
        }

        protected override RewardInitParam GetRewardInitParam()
        {
            RewardInitParam initParam = new RewardInitParam()
            {
                RewardType = (int)RewardUIType.TrainAttackRank,
                RewardTitle = Localization.Get("934"),
                RewardContent = Localization.Get("936"),
                RewardCronJobKey = RewardModel._finalizeNewTraining
            };
            return initParam;
        }
    }
}
