namespace OBDATEC
{
    /// <summary>
    /// A weapon's kind by the index Common.WeaponUtility.GetWeaponIndex gives: the light arms
    /// short, middle and long (swords), then the heavy arms long (staff) and short (stick).
    /// </summary>
    public enum ENUM_AVATAR_WEAPON_TYPE
    {
        LIGHT_S = 0,
        LIGHT_M = 1,
        LIGHT_L = 2,
        DARK_L = 3,
        DARK_S = 4,
    }
}
