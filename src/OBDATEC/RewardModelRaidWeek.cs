/*
 * Supplies the weekly boss raid ranking reward model. A cell is finished once the player's
 * billboard point from info reaches the reward's range start. The list filter is the BossWeek UI
 * on the Raid billboard, weekly, by rank. The init parameter sets RewardType 6, localized texts
 * and the inherited _finalizeBossRaid cron-job key.
 */
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class RewardModelRaidWeek : RewardModel
    {

        public RewardModelRaidWeek() : base()
        { 
        }

        #region implement abstract mathod
        protected override void ExecuteCustomAction(RewardModelCell modelCell, SystemRewardData rewardData, PlayerInfo info)
        {
            // The point is cast to double before the comparison. A BillboardPoint of 500 against a
            // RangeStartValue of 500 marks the cell finished, while 499 does not.
            modelCell.IsFinishedReward = ((double)info.BillboardPoint >= rewardData.RangeStartValue) ? true : false;
        }

        protected override string GetRewardSubTitleLocalizeID()
        {
            return Localization.Get("946");
        }
        protected override RewardListParam GetRewardListParam()
        {
            RewardListParam p = new RewardListParam();
            // Unlike the RP model, this one sets the UI type explicitly.
            p.RewardUIType = RewardModel.RewardUIType.BossWeek;
            p.BillboardType = SystemRewardData.SystemRewardSystemType.Raid;
            p.RankType = SystemRewardData.RewardSubType.Week;
            p.SubCondition = RewardConditionType.Rank;
            return p;
        }

        protected override RewardInitParam GetRewardInitParam()
        {
            // The object initializer sets only these four fields; any others keep their defaults.
            RewardInitParam initParam = new RewardInitParam
            {
                RewardType = 6,
                RewardTitle = Localization.Get("948"),
                RewardContent = Localization.Get("950"),
                RewardCronJobKey = _finalizeBossRaid
            };
            return initParam;
        }
        #endregion
    }
}
