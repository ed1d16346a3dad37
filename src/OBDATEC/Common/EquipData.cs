/*
 * Field positions for enhancement, equipment and memory records. EquipDataParam mixes implicit and
 * explicit values, leaving positions 12 and 16–20 unnamed, and ends with Count = 58.
 */
namespace OBDATEC.Common
{
	public enum EnhanceBaseParam
	{
		Level,
		AttrStart,
	}

	public enum EnhanceGroupDataParam
	{
		ID,
		AttrStart,
	}

	public enum EquipDataParam
	{
		ID,
		Name,
		SelectType,
		FilterValue,
		Quality,
		EquipPos,
		MoneyType,
		MoneyValue,
		ItemBound,
		LevelLimit,
		MaxQuality,
		CareerLimit,
		EquipLevelLimit = 13,
		ReforgeNum = 14,
		ReforgeAttrStart = 15,

		EnhanceGroup = 21,
		EnhanceKind = 22,
		/// <summary>
		/// This attribute run follows CharAttrMainDataIndex only through MOVE_SPEED. There is no
		/// CAST_SPEED here, so later attributes can't be mapped by one fixed offset.
		/// </summary>
		HP_MAX = 23,
		SP_MAX = 24,
		ATK_BOSS_BONUS = 25,
		ATK_LIGHT = 26,
		ATK_DARK = 27,
		DEF_LIGHT = 28,
		DEF_DARK = 29,
		MOVE_SPEED = 30,
		AVOID_DIST = 31,
		CRITICAL = 32,
		RESILIENCE = 33,
		HP_REC = 34,
		SP_REC = 35,
		ELEMENT_TYPE = 36,
		ELEMENT_DAMAGE = 37,
		//endof equipdata_enhancedata

		EnchantNum = 38,
		/// <summary>
		/// Each group is followed by its weight: group n is at 37 + 2n and its weight at 38 + 2n.
		/// For example, group 3 is at 43 and its weight at 44.
		/// </summary>
		EnchantGroup1 = 39,
		EnchantGroup1Weight,
		EnchantGroup2 = 41,
		EnchantGroup2Weight,
		EnchantGroup3 = 43,
		EnchantGroup3Weight,
		EnchantGroup4 = 45,
		EnchantGroup4Weight,
		EnchantMoney = 47,
		EnchantItemID = 48,
		EnchantItemNum = 49,
		EnchantLVLimit = 50,
		InlaySocket1  = 51,
		InlaySocket2  = 52,
		InlaySocket3  = 53,
		InlaySocket4  = 54,
		EnchantInit  = 55,
		EnchantInitLV  = 56,
		IsThrow  = 57,
		Count
	}
	#region Exmemory 記憶體
	public enum ExmemoryType
	{
		Career = 0,
		ExmemoryLevel = 1,

		/// <summary>
		/// Each Start is the previous End plus one, so the ranges are inclusive: types 2–28 (27
		/// slots), extra status 29–32, weapon models 33–35, special params 36–38.
		/// </summary>
		TypeStart = 2,
		TypeEnd = 28,

		ExtraStatusStart = 29,
		ExtraStatusEnd = 32,

		WeaponModelStart = 33,
		WeaponModelEnd = 35,

		SpecialParamsStart = 36,
		SpecialParamsEnd = 38,
	}

	public enum ExmemoryAbilityType
	{
		Null = 0,

		HP = 1,
		SP = 2,
		LATK = 3,
		DATK = 4,
		LDEF = 5,
		DDEF = 6,
	}
	#endregion
}
