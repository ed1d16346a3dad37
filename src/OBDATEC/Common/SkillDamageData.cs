/*
 * Enums for skill damage data: light or dark main type, elemental second type, special-function
 * fields and trigger points, shader table columns, skill damage table columns and damage display
 * kinds. The column enums use implicit numbering from 0, so each member's value is its position.
 * Their trailing member, ShaderDataCount or TheLast, equals the number of columns before it.
 */
namespace OBDATEC.Common
{
    public enum SKillDamageMainType
    {
        Light = 0,
        Dark,
    }

    /// <summary>
    /// None is 0, so an unset second type reads as None; the elements follow as 1 to 7.
    /// </summary>
    public enum SKillDamageSecondType
    {
        None = 0,
        Fire,
        Ice,
        Thunder,
        Water,
        Wind,
        Earth,
        Poison,
    }

    public enum SPFParams_Field
    {
        SkillID = 0,
        SecsExist = 1,
        HitTimes = 2,
        EffectString = 3,
    }

    /// <summary>
    /// Trigger points 1 to 6; None at 0 is the default when no condition is set.
    /// </summary>
    public enum SPFuncConditionType
    {
        None = 0,
        BeforeCasting = 1,
        BeforeLaunching = 2,
        BeforeCommit = 3,
        CommitSuccess = 4,
        AfterCommit = 5,
        LastChannel = 6
    }

    /// <summary>
    /// Shader table columns: ID and name, then three name/value pairs each for texture, color, int
    /// and float, then three vectors of one name and four components.
    /// </summary>
    public enum ShaderDataType
    {
        ShaderID,
        ShaderName,
        TextureName1,
        TextureValue1,
        TextureName2,
        TextureValue2,
        TextureName3,
        TextureValue3,
        ColorName1,
        ColorValue1,
        ColorName2,
        ColorValue2,
        ColorName3,
        ColorValue3,
        IntName1,
        IntValue1,
        IntName2,
        IntValue2,
        IntName3,
        IntValue3,
        FloatName1,
        FloatValue1,
        FloatName2,
        FloatValue2,
        FloatName3,
        FloatValue3,
        VectorName1,
        VectorValueX1,
        VectorValueY1,
        VectorValueZ1,
        VectorValueW1,
        VectorName2,
        VectorValueX2,
        VectorValueY2,
        VectorValueZ2,
        VectorValueW2,
        VectorName3,
        VectorValueX3,
        VectorValueY3,
        VectorValueZ3,
        VectorValueW3,
        /// <summary>
        /// Equals 41: 2 + 4 × 6 + 3 × 5. Adding a slot anywhere shifts it.
        /// </summary>
        ShaderDataCount
    }

    /// <summary>
    /// Skill damage table columns in row order from ID at 0.
    /// </summary>
    public enum SkillDamageDataIndex
    {
        ID,
        Name,
        GroupID,
        Level,
        CastingTime,
        ChannelTime,
        ChannelTick,
        GroupCDID,
        CDTime,
        ConsumeSP,
        ConsumeHP,
        SGFix,
        TargetBuffID,
        TargetBuffProb,
        SelfBuffID,
        SelfBuffProb,
        HateRatio,
        MinMainDamage,
        MaxMainDamage,
        MinMainDamagePercent,
        MaxMainDamagePercent,
        HPPercentDamage,
        MaxSecondDamage,
        MinSecondDamagePercent,
        MaxSecondDamagePercent,
        HPRecover,
        HPRecoverPercent,
        SPRecover,
        SPRecoverPercent,
        RemoveBuffGroupID,
        CanInterrupt,
        CanLaunchInSlience,
        DamageShowType,
        DamageShowPara1,
        DamageShowPara2,
        /// <summary>
        /// Equals 35, the number of columns listed above it.
        /// </summary>
        TheLast,
    }

    /// <summary>
    /// Display kinds 0 to 9; None is 0 and is the default.
    /// </summary>
    public enum SkillDamageShowType
    {
        None = 0,
        SkillDamage = 1,
        OtherSkillDamage = 2,
        MultiSegmentSkillDamage104 = 3,
        DebuffDamage = 4,
        SpEffectDamage = 5,
        NonDamage = 6,
        OtherSkillDamage107 = 7,
        General01 = 8,
        General02 = 9,
    }
}
