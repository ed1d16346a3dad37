/*
 * Learning check kinds numbered 1–3, and nine learning command codes numbered 0–8 in listed order.
 */
namespace OBDATEC.Common
{
	public enum LearningCheckType
	{
		CharacterAttribute = 1,
		MasteryLevel = 2,
		SkillCounts = 3,
	}

	public enum LearningCommandIndex
	{
		Start,
		Abandon,
		Pause,
		Continue,
		AssignLearningExp,
		DisplayStart,
		DisplayInfo,
		DisplayAssigningUpdate,
		DisplayPause,
	}
}
