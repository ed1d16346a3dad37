namespace OBDATEC
{
    /// <summary>
    /// UI visibility channels sent through IUIEventMeditaor.UIVisiable (as int). MAIN is channel 0,
    /// the one the post-load sequence hides and shows; the interactive button's is the HUD's
    /// (UISkills) own channel for it; the button it replaces has a channel no other sender uses.
    /// </summary>
    public enum UIEventType
    {
        MAIN = 0,
        UIInteractive = E_UIVisiableType.UIVisiable_InteractiveButton,
        UIOnBtn = 21,
    }
}
