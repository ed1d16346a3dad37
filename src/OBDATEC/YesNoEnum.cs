namespace OBDATEC
{
    /// <summary>
    /// A yes/no column of a data table as the number it holds.
    /// </summary>
    public enum YesNoEnum
    {
        NO = 0,
        YES = 1,
    }
}
