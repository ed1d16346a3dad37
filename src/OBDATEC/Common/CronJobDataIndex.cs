/*
 * Cron job fields: an action keyword followed by minute, hour, day, month and weekday.
 */
namespace OBDATEC.Common
{
	public enum CronJobDataIndex
	{
		ActionKeyword,
		Minute,
		Hour,
		Day,
		Month,
		WeekDay,
	}
}
