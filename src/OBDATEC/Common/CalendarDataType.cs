/*
 * Calendar activity kinds 1–9, repeat modes 1–4, and field positions 0–14 in a calendar record,
 * with CalendarDataCount 15 one past the last.
 */
namespace OBDATEC.Common
{
	/// <summary>
	/// No member is 0, so a zero-initialised field matches no activity kind.
	/// </summary>
	public enum CalendarType
	{
		WeekdayActivity  = 1,
		ExpUp            = 2,
		Raid             = 3,
		MuitlHead        = 4,
		MainBanner       = 5,
		GachaAD          = 6,
		BossRush		 = 7,
		Training		 = 8,
		KakinDiscount	 = 9,

	}

	public enum CalendarRepeatType
	{
		NoRepeat = 1,
		DaysRepeat = 2,
		MonthRepeat = 3,
		AnnualRepeat = 4,
	}

	public enum CalendarDataType
	{
		CalendarID = 0,
		Name = 1,
		ActivityType = 2,
		Value1 = 3,
		Value2 = 4,
		InitiateDate = 5,
		TerminateData = 6,
		RepeatType = 7,
		ExecutionStartTime = 8,
		Duration = 9,
		Period = 10,

		ExtraParam1 = 11,
		ExtraParam2 = 12,
		ExtraParam3 = 13,
		ExtraParam4 = 14,

		CalendarDataCount = 15,
	}
}
