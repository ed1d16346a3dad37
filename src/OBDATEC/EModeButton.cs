namespace OBDATEC
{
    /// <summary>
    /// The mode windows that IUIEventMeditaor.UIVisiable shows and hides (sent as int). Chat is the
    /// chat window: it goes with the game interface (UIVisiableType.Start, the 0 other callers send).
    /// </summary>
    public enum EModeButton
    {
        Chat = UIVisiableType.Start
    }
}
