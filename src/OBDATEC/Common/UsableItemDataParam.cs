namespace OBDATEC.Common
{
	/// <summary>
	/// Column positions from ID at 0. SkillID and MessageBox at 16 and 17 push the later columns
	/// two places past their UnUsableItemDataParam equivalents. Count is 21 and must stay last.
	/// </summary>
	public enum UsableItemDataParam
	{
		ID ,                          //物品编号
		Name,                           //物品名称
		Intro,                        //物品介绍
		Quality,                      //物品品质
		FilterType,                 //物品的过滤类型
		IsUseAtStorageOrKnapsack,      //是否可以在背包／仓库使用 
		IsMoveToShortCut,            //是否可以快捷使用
		IsThrow,                     //是否可丢弃
		Icon,                      //物品图标
		MoneyType,                  //价格汇兑类型（堆玛币、天宫币），1=堆玛币；2=天宫币
		MoneyValue,                 //物品价格
		MaxStack,                     //最大堆叠数
		ItemLoss,                   //消耗品／消耗数量，用于强化功能
		ItemBound,                  //绑定状态，0=term1不绑定，1=term2绑定，2=term3可消除绑定，3=term4看错误码，4=term5进副本时绑定
		NeedfulLevel,                 //物品穿装需求等级
		NeedfulCareer,                //穿装职业限制
		SkillID,                      //对应技能
		MessageBox,                  //弹出窗口使用，内存碎片在使用时需要先弹出窗口
		EnhanceExp,                  //材料经验
		TimeItemType,   //其余表格  或 套装ID
		TimeItemParams,

		Count,
	}
}
