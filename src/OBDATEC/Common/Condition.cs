/*
 * A key with two integer conditions, copied by value and all zero by default.
 */
namespace OBDATEC.Common
{
	public struct Condition
	{
		public int Key;
		public int Condition1;
		public int Condition2;
	}
}
