namespace OBDATEC.Common
{
    /// <summary>
    /// Column positions from SkillID at 0 to SkillIDPreReq at 9. There is no Count member.
    /// </summary>
    public enum SkillLearnDataParam
    {
        SkillID,           //int(11) 技能编号
        SkillName,         //varchar(50) 技能名称
        CareerLimit,       //int(11) 学习职业
       
        SkillFamilyID,     //int(11) 技能组ID
        OriSkillID,        //int(11)
        SkillLevel,        //int(11) 技能等级
        ShowOrder,         //int(11) 显示顺序     
        PlayerLevelReq,    //int(11) 玩家等级要求
        SkillLearnExpReq,  //int(11) 技能学习经验需求
        SkillIDPreReq,     //int(11) 并非所有前置技能
    }
}
