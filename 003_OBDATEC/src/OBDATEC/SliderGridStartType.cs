namespace OBDATEC
{
    /// <summary>
    /// Implicit values 0 to 2; Banner is the default.
    /// </summary>
    public enum SliderGridStartType
    {
        Banner,
        Kakinpage,
        Slide
    }
}
