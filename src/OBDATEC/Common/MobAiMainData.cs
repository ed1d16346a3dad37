namespace OBDATEC.Common
{
	/// <summary>
	/// Several groups share this enum, and each restarts at 0. Names that share a value mean
	/// different things, so read them only by group.
	/// </summary>
	public enum MobAiMainDataEnum
	{
		// AI技能DIY參數
		SkillLaunchType_ByTime,
		SkillLaunchType_ByCall,
		SkillLaunchType_ByHP,

		AiSwitchCondType__First = 0,
		AiSwitchCondType_ByHP,
		AiSwitchCondType_BySkillCast,
		AiSwitchCondType_ByTimeShift,
		AiSwitchCondType_ByHit,
		AiSwitchCondType_ByInteractiveOrder,
		AiSwitchCondType_ByEvent,
		AiSwitchCondType__Last,
		// AI技能設定參數順序
		SkillData_LaunchType = 0,       //觸發類型
		SkillData_LaunchArg,        //triggervalue
		SkillData_CastDist,         //判定距離
		SkillData_CastWhenNotInRange,   //判定距離 - 作用
		SkillData_SkillID,     //Our SkillInfo
		SkillData_PostAction,  //Disappear, DelaySkill
		SkillData_PostActionDelayMs,   //Disappear, DelaySkill
		SkillData_PostActionSkillID,   //Disappear, DelaySkill
		SkillData_End,
		SkillDataNum,

		// AI參數切換設定參數順序
		AiSwitchData_CondType = 0,		//AI切換條件
		AiSwitchData_CondValue,		// AI切換條件数值
		AiSwitchData_AiID,          // AI切換
		AiSwitchData__End,
		/// <summary>
		/// Room for 4 switch entries of 3 columns each, 12 columns in all.
		/// </summary>
		AiSwitchDataNum = AiSwitchData__End * 4,

		AiId = 0,                     // AiID
		AiName = 2,               // AiName   
		AiParam = 3,              // AiParam  

		StartSkillID = 4,           // 開機時啟動的Skill
		NormalAtkPeriod = 5,		// NormalAtk Period
		NormalAtkSkillId = 8,		// NormalAtk Skill(ID)

		/// <summary>
		/// Skill blocks start at column 9. With blocks of 9 columns, the 72 columns up to
		/// AiSwitchDataStart at 81 hold 8 blocks.
		/// </summary>
		SkillDataStart = 9,

		AiSwitchDataStart = 81,

	};

	public enum CastWhenNotInRangeState
	{
		MoveToThreat,
		Cancel,
		DirectlyCast,
	}

	public enum MobFaction
	{
		Mob,
		NPC,
		InteractiveOrder,
	}
}
