namespace OBDATEC
{
    /// <summary>
    /// UI visibility channels (IUIEventMeditaor.UIVisiable, as int) on which the hub's pop-out
    /// buttons fold away: ALL is channel 0, the whole main UI; EXCEPT_CAPTION hides all but captions.
    /// </summary>
    public enum DisappearBtnType
    {
        ALL = 0,
        EXCEPT_CAPTION = 1,
    }
}
