/*
 * Mission buff targets as distinct bit values, so they combine with OR; Player | Mob gives 5.
 */
namespace OBDATEC.Common
{
	public enum MissionBuffTarget
	{
		None            = 0,
		Player          = 1,
		NPC             = 2,
		Mob             = 4,
		Interactive     = 8,
	}
}
