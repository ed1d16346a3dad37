namespace OBDATEC
{
    /// <summary>
    /// Kinds of interface that IUIEventMeditaor.UIVisiable hides or shows (sent as int): Start is
    /// the whole game interface (the 0 that other callers pass), Button the launch buttons (1),
    /// Effect the screen effects (2).
    /// </summary>
    public enum UIVisiableType
    {
        Start,
        Button,
        Effect
    }
}
