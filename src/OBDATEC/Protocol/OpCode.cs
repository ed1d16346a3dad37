/*
 * Byte operation codes 0 to 17. Codes 0 to 6 share names and numbers with EventCode's sync events,
 * and codes from 7 onward cover login steps and LoadMapDone.
 */
namespace OBDATEC.Protocol {

	public enum OpCode : byte {
		SyncCreateEntity = 0,
		SyncCreateEntities = 1,
		SyncUpdateEntity = 2,
		SyncUpdateEntities = 3,
		SyncEntityRPC = 4,
		SyncRemoveEntity = 5,
		SyncRemoveEntities = 6,
		Login = 7,
		LoginGetDiamond = 8,
		LoginGetKakinTable = 9,
		LoginCreateRole = 10,
		LoginToGame = 11,
		LoginDeleteRole = 12,
		LoginName = 13,
		LoginBuyDiamond = 14,
		LoginTimeRecord = 15,
		GameLogin = 16,
		LoadMapDone = 17,
	}
}
