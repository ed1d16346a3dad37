/*
 * Map entity property keys; MapGroupId at 0 is the only one.
 */
namespace OBDATEC.Protocol.EntityBase {

	public enum MapInfoProp : byte {
		MapGroupId = 0,
	}

}
