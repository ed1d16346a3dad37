namespace OBDATEC
{
    /// <summary>
    /// The gender an avatar item is made for, as the avatar table numbers it (BOTH: either).
    /// </summary>
    public enum Gender
    {
        MALE = 0,
        FEMALE = 1,
        BOTH = 2,
    }
}
