/*
 * Field positions 0–14 in a drama cue record, from CueID to ForcedToPlay; ParseTypeCount, 15, is
 * one past the last field.
 */
namespace OBDATEC.Common
{
	public enum DramaCurParseType
	{

		CueID = 0,
		DramaID = 1,
		DramaAtlas = 2,
		DramaDirection = 3,
		DialogID = 4,
		DialogLocalizeID = 5,
		DialogParamsCount = 6,
		TweenerType = 7,
		TweenerDuration = 8,
		SurvivalTime = 9,
		SystemMessageID = 10,
		SystemMessageParamsCount = 11,
		NextDramaCueID = 12,
		IsRepeat = 13,
		ForcedToPlay = 14,

		ParseTypeCount = 15,
	}
}
