namespace OBDATEC
{
    /// <summary>
    /// The parts of the battle HUD (UISkills) that the UI events can have enabled or disabled, by number.
    /// </summary>
    public enum E_UIEnableType
    {
        UIEnable_ActionUI,
        UIEnable_ActionButtonUI,
        UIEnable_StateUI,
        UIEnable_Attack,
        UIEnable_InteractiveButton,
        UIEnable_UseItemUI,
        UIEnable_HideButtonUI,
        UIEnable_BackButtonUI,
        UIEnable_SkillsUI,
        UIEnable_MainUIButton,
        UIEnable_EXPBar,
        UIEnable_BGTotalState,
        UIEnable_SaviorButton,
    }
}
