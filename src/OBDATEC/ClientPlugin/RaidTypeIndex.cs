/*
 * Raid kinds as bit values: None 0, Daily 1, Boss 2.
 */
namespace OBDATEC.ClientPlugin
{
	public enum RaidTypeIndex
	{
        None = 0,
		Daily = 0x1,
		Boss = 0x2
	}
}
