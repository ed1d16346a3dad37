/*
 * Byte-backed casting phases: Casting is 0 and CastOut is 1.
 */
namespace OBDATEC.Protocol.EntityBase {

	public enum CastingState : byte {
		Casting = 0,
		CastOut = 1,
	}
}
