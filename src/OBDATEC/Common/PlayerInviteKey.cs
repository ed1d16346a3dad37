/*
 * Holds one string key for the trade level; its value equals its own name.
 */
namespace OBDATEC.Common {

	public static class PlayerInviteKey {

		public const string TradeLevel = "TradeLevel";

	}
}
