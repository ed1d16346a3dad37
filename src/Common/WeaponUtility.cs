namespace Common
{
    /// <summary>
    /// Reads a weapon's kind and level off its item ID (AvatarHelper.MinWeapon to MaxWeapon,
    /// 6009KLLL): the thousands digit K is the kind (ENUM_AVATAR_WEAPON_TYPE, the index into
    /// AvatarHelper.InitWeaponIndex), the last three digits LLL the level.
    /// </summary>
    public static class WeaponUtility
    {
        public static int GetWeaponIndex(int weaponID)
        {
            return (weaponID / 1000) % 10;
        }

        public static int GetWeaponLevel(int weaponID)
        {
            return weaponID % 1000;
        }
    }
}
