/*
 * Byte codes 0 to 4 naming the entity kinds MapInfo through FieldInfo.
 */
namespace OBDATEC.Protocol {

	public enum EntityType : byte {
		MapInfo = 0,
		PlayerInfo = 1,
		MobInfo = 2,
		ActorInfo = 3,
		FieldInfo = 4,
	}
}
