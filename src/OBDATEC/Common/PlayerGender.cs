/*
 * Byte-backed gender values; Female is zero and thus the default.
 */
namespace OBDATEC.Common {

	public enum PlayerGender : byte {
		Female = 0,
		Male = 1,
	}
}
