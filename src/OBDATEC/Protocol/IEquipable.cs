/*
 * Contract with one method that answers whether the implementer is equipping.
 */
namespace OBDATEC.Protocol {

	public interface IEquipable {
		bool IsEquiping();
	}
}
