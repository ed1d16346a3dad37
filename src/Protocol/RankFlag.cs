namespace Protocol
{
    /// <summary>
    /// Ranks the billboards mark: the first three places, and TopNull, the "no rank" value (a row
    /// with no earlier place shows no movement).
    /// </summary>
    public enum RankFlag
    {
        TopNull = 0,
        TopOne = 1,
        TopTwo = 2,
        TopThree = 3
    }
}
