/*
 * Supplies the weekly training attack ranking reward model. A cell is finished once the player's
 * billboard point from info reaches the reward's range start. The list filter is the
 * TrainAttackWeek UI on the Training billboard, weekly, by rank. The init parameter sets
 * RewardType 4, localized texts and the inherited _finalizeNewTraining cron-job key.
 */
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class RewardModelTrainWeek : RewardModel
    {

        public RewardModelTrainWeek():base()
		{
		}

        #region implement abstract mathod
        protected override void ExecuteCustomAction(RewardModelCell modelCell, SystemRewardData rewardData, PlayerInfo info)
        {
            // The check uses >=, so equality finishes the reward. A BillboardPoint of 30 against a
            // RangeStartValue of 30 gives true, while 29 gives false.
            modelCell.IsFinishedReward = ((double)info.BillboardPoint >= rewardData.RangeStartValue) ? true : false;
        }

        protected override string GetRewardSubTitleLocalizeID()
        {
            return Localization.Get("931");
        }
        
        protected override RewardListParam GetRewardListParam()
        {
            RewardListParam p = new RewardListParam();
            // The UI type, billboard type, rank type and condition are all set on the fresh
            // instance before it is returned.
            p.RewardUIType = RewardModel.RewardUIType.TrainAttackWeek;
            p.BillboardType = SystemRewardData.SystemRewardSystemType.Training;
            p.RankType = SystemRewardData.RewardSubType.Week;
            p.SubCondition = RewardConditionType.Rank;
            return p;
        }

        protected override RewardInitParam GetRewardInitParam()
        {
            RewardInitParam initParam = new RewardInitParam
            {
                RewardType = 4,
                RewardTitle = Localization.Get("935"),
                RewardContent = Localization.Get("937"),
                RewardCronJobKey = _finalizeNewTraining
            };
            return initParam;
        }
        #endregion
    }
}
