namespace OBDATEC
{
    /// <summary>
    /// Method IDs of a skill's special functions (SpecialFunctionData.MethodID); the number is the
    /// one in the DoSFnnn handler that runs it.
    /// </summary>
    public enum SPMethodID
    {
        SetNextHitOnKnockDown = 105,
        ShowEffect = 109,
        SkillSubcase = 111,
        SetBulletMethod = 113,
        SkillBulletDelay = 114,
        SetFlyEffect = 118,
        SfBulletMethod = 119,
        SkillVelocity = 125,
        SelfRangeReferCastingTime = 400,
    }

    /// <summary>
    /// Index into a special function's Params; the number after SP is the index.
    /// </summary>
    public enum SkillSpecialParameter
    {
        SP00_ShowTime = 0,
        SP00_Status = 0,
        SP01_PointToMouseDirection = 1,
        SP05_IsOnlyActive = 5,
    }

    /// <summary>
    /// How special function 119 flies its bullet: straight or in an arc, both shaking.
    /// </summary>
    public enum SP119BulletMethod
    {
        RectangleShaking = 1,
        ParabolShaking = 2,
    }
}
