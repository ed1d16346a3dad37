/*
 * Constants for buffs: stack handling, handling on death, logout or level change, the situations a
 * buff is checked in, condition kinds, and the field layout of a buff's main data.
 * BuffMainDataParam ends in nine repeated blocks of special-function parameters, so its total is
 * computed from the block size rather than written out.
 */
using System;
using System.Runtime.CompilerServices;

namespace OBDATEC.Common
{
	public enum BuffStackHandleType
	{
		BuffAndFamily = 1,
		NonBuffAndNonFamily = 2,
		DebuffAndFammily = 3,
		NonDebuffAndNonFamily = 4,
	}

	/// <summary>
	/// StateCount, 4, is the number of situations listed before it.
	/// </summary>
	public enum CheckBuffType
	{
		DeathState          = 0,
		LogoutState         = 1,
		ChangeLevelState    = 2,
		Duration            = 3,
		StateCount          = 4,
	}

	public enum BuffStateHandleType
	{
		Remove = 1,
		Pause = 2,
		Continue = 3,
	}

	/// <summary>
	/// Shares the values 1–3 with BuffStateHandleType's Remove, Pause and Continue.
	/// </summary>
	public enum BuffType
	{
		// MasterData Key
		Clear = 1,
		Pause = 2,
		Continue = 3,

	}

	public enum BSFConditionType
	{
		None = 0,   // 無Buff
		CreateBuff = 1, // 制造Buff
		During = 2, // Buff存在期間
		RemoveAffect = 3,   // Buff失去效果
		LastChannel = 4,    // Buff的最後一個影響
	}

	#region BuffMainData Constant

	public enum BuffSkillConditionType
	{
		None = 0,
		NormalSkill,
		Kill,
		BeHit,
		EquipOn,
		/// <summary>
		/// GeneralSkill jumps to 100, leaving 5–99 free after EquipOn (4).
		/// </summary>
		GeneralSkill = 100,
	}

	public enum BuffMainDataParam
	{
		ID,
		FamilyID,
		Level,
		CheckGroupID,
		Name,
		Introduction,
		Type,
		IconID,
		LocalizationID,
		CommitEffect,
		CommitActionID,
		CommitCameraEffect,
		DuringEffect,
		DuringActionID,
		DuringCameraEffect,
		TickEffect,
		TickActionID,
		TickCameraEffect,
		RemoveEffect,
		RemoveActionID,
		RemoveCameraEffect,
		DeathHandle,
		LogoutHandle,
		ChangeLevelHandle,
		TotalTime,
		TickTime,
		StackHandle,

		EffectParam1,
		EffectValue1,
		EffectParam2,
		EffectValue2,
		EffectParam3,
		EffectValue3,
		EffectParam4,
		EffectValue4,
		EffectParam5,
		EffectValue5,
		LightDOTDamagePercent,
		DarkDOTDamagePercent,
		HPDOTDamageValue,
		HPDOTDamagePercent,
		HPDOTHealValue,
		HPDOTHealPercent,
		SPDOTDamageValue,
		SPDOTDamagePercent,
		SPDOTHealValue,
		SPDOTHealPercent,

		/// <summary>
		/// AllowStart and AllowMove are both 47. The allow flags run from 47 to 65, and AllowEnd
		/// equals the last flag, AllowNone9. A loop over them must therefore use &lt;= AllowEnd,
		/// which covers 19 entries.
		/// </summary>
		AllowStart,
		AllowMove = AllowStart,
		AllowChangePosition,
		AllowNormalAttack,
		AllowUseItem,
		AllowTargeted,
		AllowDamage,
		AllowHit,
		AllowUseSkill,
		AllowUseSkillOther,
		AllowDie,
		AllowNone1,
		AllowNone2,
		AllowNone3,
		AllowNone4,
		AllowNone5,
		AllowNone6,
		AllowNone7,
		AllowNone8,
		AllowNone9,
		AllowEnd = AllowNone9,

		ImmunityBack,
		ImmunityRoot,
		ImmunitySilence,
		ImmunityStun,
		ImmunityStrengthen,
		ImmunityTaunt,
		ImmunityDOT,
		ImmunityReduceAttr,
		ImmunityIncreaseBuff,
		ImmunityDecreaseBuff,

		AppearanceCtrl,
		ShaderID,
		// 插入客製特殊效果說明


		SpecialFunIndex,

		/// <summary>
		/// SpecialFunIndex is 78. The Excute values restart at 0 as offsets inside one block:
		/// ExcuteCondition 0, ExcuteContext 1, ExcuteParam1–10 at 2–11. ExcuteParamCount, 12, is
		/// the block size.
		/// </summary>
		ExcuteCondition = 0,
		ExcuteContext,
		ExcuteParam1,
		ExcuteParam2,
		ExcuteParam3,
		ExcuteParam4,
		ExcuteParam5,
		ExcuteParam6,
		ExcuteParam7,
		ExcuteParam8,
		ExcuteParam9,
		ExcuteParam10,
		ExcuteParamCount,

		SpecialFunCount = 9,
		/// <summary>
		/// Works out to 78 + 9 × 12 = 186. Block k, counted from 0, starts at 78 + 12k, so its
		/// ExcuteParam3 sits at 78 + 12k + 4.
		/// </summary>
		BuffMainDataParamCount = (SpecialFunIndex + SpecialFunCount * ExcuteParamCount),
	}
	#endregion
}
