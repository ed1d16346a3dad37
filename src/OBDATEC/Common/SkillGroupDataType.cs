namespace OBDATEC.Common
{
    /// <summary>
    /// Column positions from 0. SkillGroupDataCount is 5, the column count.
    /// </summary>
    public enum SkillGroupDataType
    {
        SkillGroupID,           //int(11) 技能组ID
        CareerLimit,            //int(11) 职业限制
        FactionID,              //int(11) 势力编号
        IsExclusive,            //int(11) 是否需要互斥,全局且独占，不会被其他职业的技能覆盖
        Order,                  //int(11) 技能介绍需要的 排序
        SkillGroupDataCount,
    }
}
