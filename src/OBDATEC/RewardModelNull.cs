/*
 * Supplies a reward model that does nothing for every hook. It leaves each cell as it is, returns
 * an empty subtitle, returns a default list parameter and returns an init parameter with no fields
 * set.
 */
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class RewardModelNull : RewardModel
    {

        public RewardModelNull():base()
		{
		}

        #region implement abstract mathod
        /// <summary>
        /// Nothing is assigned here, so modelCell.IsFinishedReward keeps whatever value it already
        /// had.
        /// </summary>
        protected override void ExecuteCustomAction(RewardModelCell modelCell, SystemRewardData rewardData, PlayerInfo info)
        {
           
        }

        protected override string GetRewardSubTitleLocalizeID()
        {
            return string.Empty;
        }

        protected override RewardListParam GetRewardListParam()
        {
            // Returns default(RewardListParam) instead of an instance built with new, as the other
            // models do.
            RewardListParam rewardParam = default(RewardListParam);
            return rewardParam;
        }

        protected override RewardInitParam GetRewardInitParam()
        {
            RewardInitParam initParam = new RewardInitParam
            {

            };
            return initParam;
        }
        #endregion
    }
}
