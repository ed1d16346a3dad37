/*
 * Model for the accumulated RP tab. It loads billboard rows of the accumulation subtype with
 * SubTypeParam 2, and marks the last row the player has reached by total RP.
 */
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{
    using BSD = SystemRewardData.SystemRewardSystemType;
    using SRST = SystemRewardData.RewardSubType;

    public class RewardModelRPAccumulation : RewardModel
    {
        /// <summary>
        /// Last cell whose threshold the player reached; it persists across ExecuteCustomAction
        /// calls on this instance.
        /// </summary>
        private RewardModelCell lastModelCell;

        protected override void ExecuteCustomAction(RewardModelCell modelCell, SystemRewardData rewardData, PlayerInfo info)
        {
            // Cells arrive in table order, and each newly reached cell unmarks the previous one,
            // so only the last reached cell stays marked. With 500 total RP and thresholds 100,
            // 300 and 600, the first cell is unmarked when the second is reached, and the third is
            // never reached, so the second stays marked.
            if (info.CurrentTotalRP >= rewardData.RangeStartValue)
            {
                if (this.lastModelCell != null)
                {
                    this.lastModelCell.IsFinishedReward = false;
                }
                modelCell.IsFinishedReward = true;
                this.lastModelCell = modelCell;
            }

            modelCell.IsFinishedReward = info.CurrentTotalRP >= rewardData.RangeStartValue ? true : false;
        }

        protected override string GetRewardSubTitleLocalizeID()
        {
            return Localization.Get("929");
        }

        protected override RewardListParam GetRewardListParam()
        {
            RewardListParam rewardListParm = new RewardListParam()
            { RewardUIType = RewardUIType.RPAccumulation, BillboardType = BSD.Billboard, RankType = SRST.AccRankReward, SubCondition = (RewardConditionType)2 };
            return rewardListParm;
        }

        protected override RewardInitParam GetRewardInitParam()
        {
            RewardInitParam initParam = new RewardInitParam()
            {
                RewardType = (int)RewardUIType.RPAccumulation,
                RewardTitle = Localization.Get("927"),
                RewardContent = Localization.Get("925"),
                RewardCronJobKey = RewardModel._finalizeNewBillboard
            };
            return initParam;
        }
    }
}
