/*
 * Contract exposing an int stack count that can be read and written.
 */
namespace OBDATEC.Protocol {

	public interface IStackable {
		int StackNum { get; set; }
	}
}
