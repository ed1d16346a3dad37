namespace OBDATEC.Protocol {

	/// <summary>
	/// Explicit attribute indices from 0 to 11 without gaps.
	/// </summary>
	public enum EquipAttrIndex {
		HP_MAX = 0,
		SP_MAX = 1,
		ATK_BOSS_BONUS = 2,
		ATK_LIGHT = 3,
		ATK_DARK = 4,
		DEF_LIGHT = 5,
		DEF_DARK = 6,
		MOVE_SPEED = 7,
		CAST_SPEED = 8,
		AVOID_DIST = 9,
		CRITICAL = 10,
		RESILIENCE = 11,
		// The older attribute names ItemDataAttrInfo keys its labels by.
		Stamina,
		Strength,
		Intellength,
		Agility,
		PhyCrit,
		MagCrit,
		Block,
		CritReduction,
		PhyDef,
		MagDef,
		Potency,
		SpellAccuracy,
	}
}
