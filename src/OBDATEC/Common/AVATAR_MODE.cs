namespace OBDATEC.Common
{
    /// <summary>
    /// Gender mode of an avatar item, compared with AvatarData.Gender, whose 0 and 1 are the
    /// PlayerGender values; None is an item of no gender.
    /// </summary>
    public enum AVATAR_MODE
    {
        None = 2,
    }
}
