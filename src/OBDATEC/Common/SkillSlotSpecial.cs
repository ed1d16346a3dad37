/*
 * Special skill slot codes, spaced by 100 from NormalAttack (100) to Item (400).
 */
namespace OBDATEC.Common
{
	#region SkillSlotNumber

	public enum SkillSlotSpecial
	{
		NormalAttack = 100,
		Savior = 200,
		Flip = 300,
		Item = 400,
	}
	#endregion
}
