/*
 * Two ways to move a bar: ByTime is 0 and ByValue 1.
 */
namespace OBDATEC
{
	public enum BarMoveType
	{
		ByTime,
		ByValue
	}
}
