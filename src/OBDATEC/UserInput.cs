namespace OBDATEC
{
    /// <summary>
    /// The player's input actions that IUIEventMeditaor.ActionEvent enables or disables (sent as
    /// int): the skill buttons and the Savior button. 9 is the other-skill button's
    /// (OtherSkillButton).
    /// </summary>
    public static class UserInput
    {
        public enum ActionType
        {
            UseSkillButton = 1,
            Savior = 2,
        }
    }
}
