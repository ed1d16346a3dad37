/*
 * Mission state codes numbered implicitly from InitQuestList (0) to GetMatchList (15); inserting a
 * member shifts every later value.
 */
namespace OBDATEC.Common
{
	public enum MissionStateIndex
	{
		InitQuestList,
		DisplayBonus,
		DisplayCityQuest,
		AssignBonus,
		ReAssignBonus,
		GiveUpQuest,
		CompleteTalkQuest,
		AcceptQuest,
		TutorialAcceptQuest,
		TutorialCompleteQuest,

		TutorialAttackTask,
		TutorialAvoidTask,
		TutorialSaviorTask,
		TutorialKillTask,
		TutorialResetPosition,
		GetMatchList

	}
}
