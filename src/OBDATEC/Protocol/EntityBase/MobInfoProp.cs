/*
 * Byte keys 0 to 2 for mob entity properties: ID, level and aim position.
 */
namespace OBDATEC.Protocol.EntityBase {

	public enum MobInfoProp : byte {
		MobID = 0,
		MobLV = 1,
		AimActorPosition = 2,
	}
}
