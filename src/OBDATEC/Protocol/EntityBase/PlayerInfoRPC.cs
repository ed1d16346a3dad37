/*
 * Byte RPC codes for player entities in two ranges, 1 to 29 and 101 to 147. Codes 0 and 30 to 100
 * name nothing. A separate int enum holds the sub-codes that go with Egg.
 */
namespace OBDATEC.Protocol.EntityBase {
	/// <summary>
	/// #  角色相关 
	/// </summary>

	public enum PlayerInfoRPC : byte {
		UpdateTargetPosition = 1,
		CastSkill = 2,
		SendGMCommand = 3,
		CreateInstance = 4,
		EquipOperation = 5,
		AvatarOperation = 6,
		SubAvatarOperation = 7,
		DropItem = 8,
		DropAllItem = 9,
		DecomposeAvatar = 10,
		EnhanceEquip = 11,
		MiscCmd = 12,
		UseItem = 13,
		InviteCmd = 14,
		ChatCmd = 15,
		TradeSubmit = 16,
		TradeConfirm = 17,
		ReplyCmd = 18,
		ReceivePurchase = 19,
		BlackListAdd = 20,
		FriendListClient = 21,
		BlackListClient = 22,
		ReceiveLoginCheckAccountClient = 23,
		CheckRaidPointReward = 24,
		SearchPeople = 25,
		PeopleViewFromClinet = 26,
		GetMood = 27,
		GetAllFriendList = 28,
		/// <summary>
		/// Above20 is 29 here but 3 in PlayerInfoRPC_Egg, so the two cannot be swapped.
		/// </summary>
		Above20 = 29,

		/// <summary>
		/// The second range starts at 101. Because the type is byte, codes cannot pass 255, which
		/// leaves 108 more after 147.
		/// </summary>
		AssurePlayerEntity = 101,
		DisplayEntitySkill = 102,
		ReceiveGMCommandFeedback = 103,
		SkillSlotUpdate = 104,
		MoodUpdate = 105,
		ItemSlotUpdate = 106,
		ItemAdd = 107,
		ItemRemove = 108,
		EquipSlotUpdate = 109,
		ManufacutreUpdate = 110,
		AvatarSlotUpdate = 111,
		SubAvatarDataUpdate = 112,
		InitDone = 113,
		Bounce = 114,
		PropMiscUpdate = 115,
		MiscAck = 116,
		SystemMsg = 117,
		ChatRecv = 118,
		IsBattle = 119,
		ExmemoryLevelUpdate = 120,
		SendTradeUpdate = 121,
		TradeSubmitResult = 122,
		TradeConfirmResult = 123,
		ReceiveInvite = 124,
		ReceiveInviteResult = 125,
		ReceivePurchaseItemResult = 126,
		ReceiveLoginCheckAccount = 127,
		EnhanceEquipResult = 128,
		BaggageNum = 129,
		ShowExpandBaggage = 130,
		InitFaceTo = 131,
		FriendList = 132,
		BlackList = 133,
		TestReceive = 134,
		View = 135,
		GetMallTableResult = 136,
		/// <summary>
		/// Egg is 137; its sub-kinds are in PlayerInfoRPC_Egg below.
		/// </summary>
		Egg = 137,
		SkillAvater = 138,
		PeopleViewFromServer = 139,
		InteractiveReceiveReward = 140,
		ShowHint = 141,
		ReceivePurchaseAndroid = 142,
		ReceivePurchaseTest = 143,
		ReceivePurchaseAll = 144,
		ClearCahceKakinData = 145,
		ChangeInterActiveUI = 146,
		InteractiveReSendReceiveReward = 147,
	}

	/// <summary>
	/// Int-backed codes 0 to 6, kept separate from the byte enum above, so AnimationOne, at 0, is
	/// the default.
	/// </summary>
	public enum PlayerInfoRPC_Egg : int {
		AnimationOne = 0,
		AnimationTen = 1,
		Used = 2,
		Above20 = 3,
		GiftBox = 4,
		KakinPageCmd = 5,
		MallGroupMiss = 6,
	}
}
