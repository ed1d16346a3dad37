namespace OBDATEC
{
    /// <summary>
    /// The hotkey slot numbers IUIEventMeditaor.ClickSkillSlot sends (UISkills.ClickSkillSlot1 sends 1).
    /// </summary>
    public enum ActionButtonSlot
    {
        ACTION_BUTTON_HOTKEYSLOT1 = 1,
    }

    /// <summary>
    /// The slot and item list SendRPCUseItem names when SkillPage casts the tutorial skill.
    /// </summary>
    public enum ItemSlotListEnum
    {
        IL_SKILL,
    }

    public enum ItemListEnum
    {
        SKILL,
    }
}
