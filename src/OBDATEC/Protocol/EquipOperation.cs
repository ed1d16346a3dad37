/*
 * Equip toggle codes: Off is 0 and On is 1.
 */
namespace OBDATEC.Protocol {

	public enum EquipOperation {
		Off = 0,
		On = 1,
	}
}
