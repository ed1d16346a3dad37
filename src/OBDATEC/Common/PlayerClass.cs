/*
 * Byte-backed player classes; First (0) and Last (3) sit on either side of Warrior and Mage.
 */
namespace OBDATEC.Common {

	public enum PlayerClass : byte {
		First = 0,
		Warrior = 1,
		Mage = 2,
		Last = 3,
	}
}
