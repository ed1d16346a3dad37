/*
 * Enchant outcome codes: Failed 0, Success 1, Pick 2, Repick 3.
 */
namespace Protocol
{
	public enum EnchantResult
	{
		Failed = 0,
		Success = 1,
		Pick = 2,
		Repick = 3
	}
}
