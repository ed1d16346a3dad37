/*
 * Byte codes 0 to 2 naming the protocol's custom types.
 */
namespace OBDATEC.Protocol {

	public enum CustomTypeCode : byte {
		Vector3 = 0,
		DateTime = 1,
		ShareBossDataForLinkedList = 2,
	}
}
