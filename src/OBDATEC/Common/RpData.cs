/*
 * Enums for RP presentation data: career groups from 1, condition kinds from 1, and key and column
 * positions from 0.
 */
namespace OBDATEC.Common
{
    public enum RpCareerType
    {
        MaleLight = 1,
        FemaleLight = 2,
        MaleDark = 3,
        FemaleDark = 4,
    }

    public enum RpCondition
    {
        Week = 1,
        Rank = 2,
        Accumulation = 3,
    }

    public enum RpPresentKeyType
    {
        GroupKey = 0,
        Condition1,
        Condition2,
    }

    public enum RpPresentType
    {
        CareerGroup = 0,
        RpCondition = 1,
        RpStageParams = 2,
        RpStageIcon = 3,
        RpStageName = 4,
        RpContent = 5,
        CheckType = 6,
        Condition1 = 7,
        Condition2 = 8,
        /// <summary>
        /// RewardStart (9) and RewardEnd (20) bound the span 9 through 20 inclusive, which holds 12
        /// positions. The members before it run without gaps from 0 to 8.
        /// </summary>
        RewardStart = 9,
        RewardEnd = 20,  //search by combining RewardType and RewardValue
    }
}
