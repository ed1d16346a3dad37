namespace OBDATEC
{
    /// <summary>
    /// How a value compares with the one worn now: the same, higher or lower.
    /// </summary>
    public enum Is_Diff
    {
        NOTDIFF,
        UP,
        DOWN,
    }
}
