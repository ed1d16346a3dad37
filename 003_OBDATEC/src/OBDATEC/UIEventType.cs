namespace OBDATEC
{
    /// <summary>
    /// UI visibility channels sent through IUIEventMeditaor.UIVisiable (as int). MAIN is channel 0,
    /// the one the post-load sequence hides and shows; the interactive button and the button it
    /// replaces have channels of their own that no other sender uses.
    /// </summary>
    public enum UIEventType
    {
        MAIN = 0,
        UIInteractive = 20,
        UIOnBtn = 21,
    }
}
