namespace OBDATEC
{
    /// <summary>
    /// Which blanks StringValidationWB lets through (passed as int): none (a name), spaces (a
    /// one-line text such as the class notice), or spaces and line breaks (a description).
    /// </summary>
    public enum SpaceChk
    {
        NOSPACE = 0,
        SPACE = 1,
        NEWLINE = 2
    }
}
