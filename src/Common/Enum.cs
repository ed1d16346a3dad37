/*
 * Shared enums for special skill slot codes, display languages, repeat kinds and resource loading
 * modes.
 */
using UnityEngine;

namespace Common
{
	public enum SkillSlotSpecial
	{
		NormalAttack = 100,
		Savior = 200,
		Flip = 300,
		Item = 400,
	}


	public enum LanguageType
	{
		JP,
		CHT,
		EN,
		KR
	}

	/// <summary>
	/// No member is 0, so default(RepeatTypeIndex) names none of them.
	/// </summary>
	public enum RepeatTypeIndex
	{
		Once = 1,
		Daily = 2,
		Repeatable = 3,
		LimitedRepeatable = 4
	}

	public enum ResourceModeType
	{
		Resource,
		LocalAB,
		Remote,
	}
}
