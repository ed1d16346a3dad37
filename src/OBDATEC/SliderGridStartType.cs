namespace OBDATEC
{
    /// <summary>
    /// Implicit values 0 to 3; Banner is the default.
    /// </summary>
    public enum SliderGridStartType
    {
        Banner,
        Kakinpage,
        Slide,
        // Start leaves the grid alone; it is laid out after a reposition on resize.
        AfterRepositionOnResize
    }
}
