/*
 * Bounds of the cash rank range, 1 and 6.
 */
namespace OBDATEC.RectangleAgent
{
	public class Constant_Shop
	{
		public const int CashMinRank = 1;
		public const int CashMaxRank = 6;
	}
}
