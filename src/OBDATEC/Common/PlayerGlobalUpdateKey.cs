/*
 * String key constants for player broadcast updates: the name, the delete flag and the data
 * payload.
 */
namespace OBDATEC.Common {

	public static class PlayerGlobalUpdateKey {

		public const string BroadcastPlayerName = "PlayerName";

		public const string BroadcastIsDelete = "IsDelete";

		public const string BroadcastData = "Data";
	}
}
