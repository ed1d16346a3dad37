/*
 * Quest creation results: Success is 0 and Fail is last, at 6.
 */
namespace OBDATEC.ClientPlugin
{
    public enum CreateQuestResult
    {
        Success,
        LevelNotEnough,
        CannotRepeat,
        NeedFinishPrevQuest,
        JobNotEqual,
		RaidNotStart,
        Fail,
    }
}
