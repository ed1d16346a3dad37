namespace OBDATEC
{
    /// <summary>
    /// The animator layer a weapon plays on, as AvatarHelper.GetAinmatorLayer numbers them
    /// (AvatarHelper.WeaponAinmatorLayer); NONE is the base layer with no weapon out.
    /// </summary>
    public enum ENUM_AVATAR_WEAPON_TYPE_FOR_ANI_LAYER
    {
        NONE = 0,
        DARK_S = 1,
        DARK_M = 2,
        DARK_L = 3,
        LIGHT_M = 5,
        LIGHT_L = 6,
    }
}
