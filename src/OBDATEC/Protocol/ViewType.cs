/*
 * View modes: Lobby is 0, the default, and Game is 1.
 */
namespace OBDATEC.Protocol {

	public enum ViewType {
		Lobby = 0,
		Game = 1,
	}
}
