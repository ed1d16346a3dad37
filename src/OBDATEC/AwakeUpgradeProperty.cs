namespace OBDATEC
{
    /// <summary>
    /// What opening an inner awake vertex upgrades (AwakeInsideData.UpgradeProperty): elements and
    /// attributes raise the player's values, Skill teaches the skill in UpgradeParam1, Weapon
    /// changes the weapon.
    /// </summary>
    public enum AwakeUpgradeProperty
    {
        Elements = 0,
        Attr = 1,
        Skill = 2,
        Weapon = 3,
    }
}
