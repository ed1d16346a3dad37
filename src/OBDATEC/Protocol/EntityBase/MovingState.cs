/*
 * Byte movement states 0 to 9; Walk is 0 and therefore the default.
 */
namespace OBDATEC.Protocol.EntityBase {

	public enum MovingState : byte {
		Walk = 0,
		BackLow = 1,
		BackHigh = 2,
		Jump = 3,
		Charge = 4,
		Dodge = 5,
		Stop = 6,
	  CantChangePos = 7,
		Ignored = 8,
		Idle = 9,
	}
}
