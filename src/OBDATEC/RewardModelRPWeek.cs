/*
 * Supplies the weekly RP ranking reward model. A cell is marked finished by comparing the raid
 * point held on the MainUIMediator singleton with the reward's range start. The list filter is the
 * RP billboard, weekly rank. The init parameter holds localized texts and the inherited
 * _clearPersonalRP cron-job key.
 */
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class RewardModelRPWeek : RewardModel
    {

        public RewardModelRPWeek():base()
		{
		}

        #region implement abstract mathod
        protected override void ExecuteCustomAction(RewardModelCell modelCell, SystemRewardData rewardData, PlayerInfo info)
        {
            // The info argument is ignored and the point comes from the mediator instance.
            // Reaching the start counts as finished: a RaidPoint of 100 against a RangeStartValue
            // of 100 gives true, while 99 gives false.
            modelCell.IsFinishedReward = ((double)(BasePlayerInfoMediator<MainUIMediator>.Instance.RaidPoint) >= rewardData.RangeStartValue) ? true : false;
        }

        protected override string GetRewardSubTitleLocalizeID()
        {
            // Returns the text that Localization resolves for the key, not the key itself.
            return Localization.Get("628");
        }

        protected override RewardListParam GetRewardListParam()
        {
            // RewardUIType is not set here, so it keeps its default value.
            RewardListParam p = new RewardListParam();
            p.BillboardType = SystemRewardData.SystemRewardSystemType.RP;
            p.RankType = SystemRewardData.RewardSubType.Week;
            p.SubCondition = RewardConditionType.Rank;
            return p;
        }

        protected override RewardInitParam GetRewardInitParam()
        {
            // RewardType is not set, so it stays at its default value.
            RewardInitParam initParam = new RewardInitParam
            {
                RewardTitle = Localization.Get("1151"),
                RewardContent = Localization.Get("923"),
                RewardCronJobKey = _clearPersonalRP
            };
            return initParam;
        }
        #endregion
    }
}
