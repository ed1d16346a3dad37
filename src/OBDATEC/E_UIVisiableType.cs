namespace OBDATEC
{
    /// <summary>
    /// The parts of the battle HUD (UISkills) that the UI events can have shown or hidden, by number;
    /// the savior button's is the channel the tutorial's savior lesson (SaviorPage) shows it by.
    /// </summary>
    public enum E_UIVisiableType
    {
        UIVisiable_ActionUI,
        UIVisiable_ActionButtonUI,
        UIVisiable_StateUI,
        UIVisiable_Attack,
        UIVisiable_InteractiveButton,
        UIVisiable_UseItemUI,
        UIVisiable_HideButtonUI,
        UIVisiable_BackButtonUI,
        UIVisiable_SkillsUI,
        UIVisiable_MainUIButton,
        UIVisiable_EXPBar,
        UIVisiable_BGTotalState,
        UIVisiable_SaviorButton = 15,
    }
}
