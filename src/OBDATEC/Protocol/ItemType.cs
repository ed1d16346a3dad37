/*
 * Byte item categories 1 to 4: equip, usable, unusable and avatar.
 */
namespace OBDATEC.Protocol {

	public enum ItemType : byte {
		Equip = 1,
		UsableItem = 2,
		UnUsableItem = 3,
		Avatar = 4,
	}
}
