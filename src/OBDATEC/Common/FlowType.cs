/*
 * Two negative flow codes: Offline is -2 and Instance is -1.
 */
namespace OBDATEC.Common
{
	public enum FlowType
	{
		Offline = -2,
		Instance = -1,
	}
}
