/*
 * Three implicitly numbered party modes: AutoParty 0, NonAutoParty 1, JoinInstance 2.
 */
namespace OBDATEC.Common
{
	public enum AutoPartyIndex
	{
		AutoParty,
		NonAutoParty,
		JoinInstance,
	}
}
