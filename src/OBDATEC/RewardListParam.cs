namespace OBDATEC
{
    /// <summary>
    /// A struct, so assigning or passing it copies all four fields; default(RewardListParam) sets
    /// each field to its zero value.
    /// </summary>
    public struct RewardListParam
    {

        /// <summary>
        /// 报酬UI
        /// </summary>
        public RewardModel.RewardUIType RewardUIType;

        /// <summary>
        /// 榜单类型
        /// </summary>
        public OBDATEC.Common.SystemRewardData.SystemRewardSystemType BillboardType;

        /// <summary>
        /// 榜单类型 - 奖品类别
        /// </summary>
        public OBDATEC.Common.SystemRewardData.RewardSubType RankType;

        /// <summary>
        /// 奖励条件 - 分类标识码
        /// </summary>
        public OBDATEC.Common.RewardConditionType SubCondition;
    }
}
