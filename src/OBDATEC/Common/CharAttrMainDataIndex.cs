/*
 * Character attribute field positions from LV (0) to SPRecover_Sit (18); TheLast, 19, equals the
 * number of fields.
 */
namespace OBDATEC.Common
{
	public enum CharAttrMainDataIndex
	{
		LV,
		Class,
		HP_MAX,
		SP_MAX,
		ATK_BOSS_BONUS,
		ATK_LIGHT,
		ATK_DARK,
		DEF_LIGHT,
		DEF_DARK,
		MOVE_SPEED,
		CAST_SPEED,
		AVOID_DIST,
		ActionPoint,
		CRITICAL,
		RESILIENCE,
		HPRecover_Stand,
		SPRecover_Stand,
		HPRecover_Sit,
		SPRecover_Sit,
		TheLast,
	}
}
