/*
 * Byte keys 0 to 8 for actor entity properties, from the source ID to the buff list.
 */
namespace OBDATEC.Protocol.EntityBase {


	public enum ActorInfoProp : byte {
		SrcEntityID = 0,
		TargetPosition = 1,
		MoveType = 2,
		MoveSpeed = 3,
		FaceTo = 4,
		AliveType = 5,
		Position = 6,
		CanBetargetUntil = 7,
		BuffEffectList = 8,
	}
}
