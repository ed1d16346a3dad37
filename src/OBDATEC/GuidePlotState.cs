namespace OBDATEC
{
    /// <summary>
    /// The role's tutorial state (AvatarHelper.OnTutorial, the role's TutorialState): 1 while the
    /// opening tutorial runs, 2 (Const.TUTORIALFINISHSTATE) once it is done or skipped; the guided
    /// first quest and the gameplay tutorial after it follow.
    /// </summary>
    public enum GuidePlotState
    {
        InBeginTutorial1 = 1,
        Finished = 2,
        OnFirstQuest = 3,
        OnGameplayTutorial1 = 4,
    }
}
