/*
 * Trade update kinds, explicitly 0 to 2; Add is the default.
 */
namespace OBDATEC.Common {

	public enum TradeUpdateType {
		Add = 0,
		Remove = 1,
		Cancel = 2,
	}
}
