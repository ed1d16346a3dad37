/*
 * Protocol codes for server matching, team functions, guild actions, training and billboards. The
 * guild acknowledgement enums give their failures explicit negative values with gaps between them,
 * so a failure code must be matched by value, not by position.
 */
using System;

namespace Protocol
{
	/// <summary>
	/// Steps are numbered implicitly 0–6 in listed order.
	/// </summary>
	public enum MatchState
	{
		// 对主伺服器請求，詢問是否可以開始任務
		SlaveRequestMasterStartQuest,

		// 对从伺服器請求，創建副本
		MasterRequestSlaveCreateInstance,

		// 对主伺服器的回應，表明從伺服器是否創建副本完成
		SlaveResponseMasterCreateInstance,

		// 对从伺服器請求，隊員請求加入副本
		SlaveRequestMemberJoinInstance,

		// 隊員對隊長法送請求，加入副本
		MemberResponseJoinInstance,

		// 对主伺服器回應，回應出發任務
		MasterResponseSlaveStartQuest,

		// 结束匹配
		SlaveRequestMasterStopMatch,

	}

	// 組隊丶離隊丶更新主線，且都不須回應
	public enum TeamFunctionIndex
	{
		MemberLeave,
		UpdateSceneMainID,
		JoinTeam

	}

	#region 公会功能相关

    /// <summary>
    /// First (-1) and Last (3) bracket Member 0, SubLeader 1 and Leader 2, so a valid position lies
    /// strictly between them.
    /// </summary>
    public enum GuildPosition
    {
        First = -1,
        Member ,
        SubLeader,
        Leader,
        Last
    }

    public enum GuildCreateAck
    {
        Success = 1,

        NAME_NOT_VALID = -200,
        BAD_NAME_LEN = -100,
        NO_MONEY = -99,
        BUSY = -98,
        NO_CONFIG = -4,
        GUILD_NAME_EXIST = -3,
        HAS_GUILD = -2,
        NO_PLAYER = -1,

    }

    // 因为老通用返回正数为成功，负数为失败，但是不同代码还会特化1或2为特定内容
    public enum GuildGeneralAck
    {
        Success = 1,
    }

    public enum GuildApplyAck
    {
        /// <summary>
        /// Pending is 0 and GetInDirectly is 1 by position. The failure codes are set explicitly
        /// and skip -1, -2, -4, -7, -8 and -10.
        /// </summary>
        Pending,
        GetInDirectly,
        NOT_HAVE_CLASS = -3,
        CLASS_IS_FULL = -5,
        CLASS_FORBID_TO_JOIN = -6,
        TODAY_ALREADY_APPLY = -9,   // 每天只许申请一次.5点刷新 
        APPLIER_IS_EXTREME = -11,   // 在某些边缘限制时，申请者已有公会
    }


    public enum GuildApplyReplyAck
    {
        PlayerAlreadyJoinOtherClass = -2,

        Denied  = -10,
    }

    public enum GuildApplySetting
    {
        /// <summary>
        /// First (0) and Last (4) bracket NeedApply 1, AutoJoin 2 and Deny 3.
        /// </summary>
        First = 0,
        NeedApply,
        AutoJoin,
        Deny,
        Last
    }

    public enum GuildMiscInfoUpdate
    {
        NoGuild = -3,
        ApplySettingInvalid = -1,
        Success = 1,
    }

    public enum GuildLeaveAck
    {
        NoGuild = -2,
        NoRole = -1,
        Success = 1,
    }

    #endregion

    #region 训练场功能相关

    // 因为训练用二个OrderID，一是读Price，二是询问先决条件是否有完成
    // 完成先决条件后，才有机会请求PriceOrder
    public enum TrainingType
    {
        /// <summary>
        /// Attack, Dodge and Mixed are 1–3 while Type holds 0; TrainingRank follows the same
        /// pattern with Rank at 0.
        /// </summary>
        Type = 0,
        Attack = 1,
        Dodge = 2,
        Mixed = 3,
    }

    public enum TrainingRank
    {
        Rank = 0,
        Bronze = 1,
        Silver = 2,
        Gold = 3,
    }

    public enum BillBoardType
    {
        BillboardGuildRP = 0,           // 这是历史遗留的类型
        NewBillboardGuildRP = 1,
        BillboardAtkTraining = 2,
        BillboardDodgeTraining = 3,
        BillboardMixedTraining = 4,
        NewAtkTraining = 5,
        BossRank = 6,

        PersonalRP = 7,
    }

    #endregion
}
