/*
 * Byte event codes 0 to 19. Codes 0 to 6 are the sync events and match the first seven values of
 * OpCode by both name and number.
 */
namespace OBDATEC.Protocol {

	public enum EventCode : byte {
		SyncCreateEntity = 0,
		SyncCreateEntities = 1,
		SyncUpdateEntity = 2,
		SyncUpdateEntities = 3,
		SyncEntityRPC = 4,
		SyncRemoveEntity = 5,
		SyncRemoveEntities = 6,
		ServerStatus = 7,
		LoginFailed = 8,
		LoginRoleList = 9,
		LoginGetDiamondResponse = 10,
		LoginGetDiamondTableResponse = 11,
		LoginBuyDiamond = 12,
		CreateRoleResponse = 13,
		DeleteRoleResponse = 14,
		LoginTicket = 15,
		LoginName = 16,
		Teleport = 17,
		GameLoginFailed = 18,
		GmLevelInfo = 19,
	}
}
