/*
 * Byte codes telling whether a buff RPC attaches (0) or detaches (1).
 */
namespace OBDATEC.Protocol.EntityBase {

	public enum BuffRPCType : byte {
		AttachBuff = 0,
		DetachBuff = 1,
	}
}
