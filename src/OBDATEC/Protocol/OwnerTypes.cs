/*
 * Owner kinds; Player, at 1, is the only member, so 0 names none.
 */
namespace OBDATEC.Protocol {

	public enum OwnerTypes {
		Player = 1,
	}
}
