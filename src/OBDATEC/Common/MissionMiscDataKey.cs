/*
 * Holds a single string key; a const value is copied into each assembly that uses it at compile
 * time.
 */
using OBDATEC.Common;

namespace OBDATEC.Common
{
	public static class MissionMiscDataKey
	{
		public const string MissionMiscData = "MissionMiscData";
	}
}
