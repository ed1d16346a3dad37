/*
 * Byte codec kinds 1 to 3: Client, Server and JSON; zero names none.
 */
namespace OBDATEC.Protocol {

	public enum ItemCodecType : byte {
		Client = 1,
		Server = 2,
		JSON = 3,
	}
}
