using System;

namespace OBDATEC.Common
{
    /// <summary>
    /// Column positions of the skill main table. ID is pinned to 0 and each later member counts up
    /// by one, so inserting a member shifts every column after it. SpfStart is 36, the first column
    /// after the fixed ones.
    /// </summary>
    public enum SkillMainDataParam 
    {
        ID = 0,               //int(11) 编号
        Name,                 //varchar(255) 技能名字
        GroupID,              //int(11) 组编号
        Level,                //int(10) 等级
        StopNormalAttack,     //int(10) 前后摇期间禁止攻击，可以手动停止
        Introduction,        //varchar(255) 技能简介
        Type,                //int(10) 技能类型

        IsIgnoreHitTag,      //是否免疫免控制
        MainDamageType,      //int(10) 主属性
        SecondDamageType,    //int(10) 副属性
        FaceToEnemy,

        SightingTypes,        //int(10) 索敌类型
        ImpactCamps,    //int(11) 是否影响队友
        MaximumRange,        //int(10) 距离限制
        SpreadPoint,               //int(10) 作用范围：0=目标点，1=施放点
        SpreadShape,         //int(10) 作用形状 (0=矩形，1=扇形，2=点，3=圆形)
        SpreadParam1,        //int(10) 作用参数1
        SpreadParam2,        //int(10) 作用参数2
        ValidCount,           //int(10) 人数限定：0=任意人数，N=有效目标个数

        ScreenShakeID,
        ScreenShakeDelay,

        CastingEffectMale,
        CastingEffectFemale,
        CastingCameraEffect,

        LaunchEffectMale,
        LaunchEffectFemale,
        LaunchCameraEffect,

        ChannelEffect,

        FlyingVelocity,
        FlyingEffect,

        HitCameraEffect,  //命中镜头特效          
        HitEffect,

        CastedStayTime,      // 技能释放保持时间。若大于0 攻击者卡在技能释放状态。特效滞留时间。
        HitDelay,

        VoiceType,
        VoiceDelay,

        SpfStart,
    }

    /// <summary>
    /// Enemy is 0 by position. TheLast is 6, one past the last camp, so it can serve as a count.
    /// </summary>
    public enum SkillImpactCamp
    {
        /// <summary>
        /// No camp (no table row has it).
        /// </summary>
        None = -1,

        /// <summary>
        /// 敌方
        /// </summary>
        Enemy,

        /// <summary>
        /// 友方
        /// </summary>
        Friend,

        /// <summary>
        /// 全体
        /// </summary>
        All,
        /// <summary>
        /// 自己队友
        /// </summary>
        Team,
        /// <summary>
        /// 友方死亡
        /// </summary>
        FriendDead,
        /// <summary>
        /// 敌方死亡
        /// </summary>
        EnemyDead,

        TheLast,
    }

    /// <summary>
    /// 索敌类型
    /// </summary>
    public enum SkillSightingTargetType
    {
        /// <summary>
        /// Enemy is 0. TheLast is 5, the number of target types.
        /// </summary>
        Enemy,  //敌人
        Friend, //队友
        Self,   //自身
        Ground, //地面坐标
        EnemyGround,    //敌人地面坐标

        TheLast,
    }

    /// <summary>
    /// 作用范围
    /// </summary>
    public enum SkillSpreadPoint
    {
        /// <summary>
        /// Target is 0 and Self is 1, the same codes given for the SpreadPoint column.
        /// </summary>
        Target,     //目标点
        Self        //施放点
    }

    /// <summary>
    /// 作用形状
    /// </summary>
    public enum SkillSpreadShape
    {
        /// <summary>
        /// Positions 0 to 3 match the shape codes listed for the SpreadShape column.
        /// </summary>
        Rectangle,  //矩形
        Sector,     //扇形
        Point,      //点
        Circle,     //圆形
    }

    /// <summary>
    /// 技能类型
    /// </summary>
    public enum SkillType
    {
        /// <summary>
        /// Starts at 1, so a zero type matches no member.
        /// </summary>
        General = 1,
        Other = 2,
        Normal = 3,
        Special = 4,
    }
}
