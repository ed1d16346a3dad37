/*
 * Contract with one method that computes an int enhance experience value.
 */
namespace OBDATEC.Protocol {

	public interface IEnhanceMaterial {
		int ComputeEnhanceExp();
	}
}
