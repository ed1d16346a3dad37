/*
 * Byte keys 0 to 20, without gaps, for player entity properties: name, class, gender, level,
 * appearance, death state, guild and avatar slots.
 */
namespace OBDATEC.Protocol.EntityBase {


	/// <summary>
	/// 角色
	/// </summary>
	public enum PlayerInfoProp : byte {
		PlayerName = 0,               //角色名字
		/// <summary>
		/// PlayerClass and PlayerGender here are property keys with values 1 and 2. They are
		/// distinct from the byte enums of the same names in OBDATEC.Common, so qualify the type
		/// when both namespaces are imported.
		/// </summary>
		PlayerClass = 1,
		PlayerGender = 2,
		PlayerLevel = 3,
		PlayerWeapon = 4,               //和玩家或武器或位置相关
		PlayerFaceStyle = 5,
		PlayerSkinColor = 6,
		PlayerSkinIntensity = 7,
		PlayerHairStyle = 8,
		PlayerHairColorR = 9,
		PlayerHairColorG = 10,
		PlayerHairColorB = 11,
		DeadFlag = 12,                  //和玩家相关
		RebornLimit = 13,               //技能：复活限制
		GuildName = 14,                 //和玩家相关
		PlayerAvatarHeadWear = 15,
		PlayerAvatarBodyUpper = 16,
		PlayerAvatarBodyLower = 17,
		PlayerAvatarWaist = 18,
		PlayerAvatarBack = 19,
		PlayerWeaponState = 20,
	}
}
