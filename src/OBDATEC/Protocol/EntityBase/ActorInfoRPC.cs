/*
 * Byte-backed actor RPC kinds numbered 0 to 13 without gaps, plus the two directions for
 * ChangeScaleAndSize.
 */
namespace OBDATEC.Protocol.EntityBase {



	public enum ActorInfoRPC : byte {
		UpdateCombatInfo = 0,	
        Skill =1,           //技能使用
		Buff = 2,
		SkillSpfTeleportEffect = 3,
		ForceUpdatePosition = 4,
		Emotion = 5,
		SkillRange = 6,
		WeaponState = 7,
		ScreenShake = 8,
		ResetCD = 9,
		ShowDodge = 10,
		LookAtTarget = 11,

		CanBetargetDuring = 12,

		ChangeScaleAndSize = 13,

	}

	/// <summary>
	/// Up is 0 and Down is 1, so Up is the default.
	/// </summary>
	public enum ChangeScaleAndSizeRPCType : byte {
		Up = 0,
		Down = 1,
	}
}
