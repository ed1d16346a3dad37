/*
 * AttackTrainingParamCount, 13, equals KillBonusStart plus KillBonusNum times KillBonus_End (7 + 3
 * × 2).
 */
namespace OBDATEC.Common
{
	#region Training

	public enum AttackTrainingEnum
	{
		SceneID = 0,
		ChainKillTime = 1,
		UIFirstChange = 2,
		UISecondChange = 3,

		GeneralScore = 4,
		UnusualScore = 5,
		BossScore = 6,
		KillBonusStart = 7,
		/// <summary>
		/// These restart at 0 and share values with SceneID, ChainKillTime and UIFirstChange, so
		/// converting a number back to a name cannot tell them apart.
		/// </summary>
		KillBonus_ChainKill = 0,
		KillBonus_ScoreBonus = (KillBonus_ChainKill + 1),
		KillBonus_End = (KillBonus_ScoreBonus + 1),
		KillBonusNum = 3,

		AttackTrainingParamCount = 13,
	}

	#endregion
}
