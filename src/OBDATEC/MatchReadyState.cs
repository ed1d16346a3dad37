namespace OBDATEC
{
	/// <summary>
	/// マッチしてプレイヤーが行動出来る状態になってるか？
	/// </summary>
	public enum MatchReadyState
	{
		/// <summary>
		/// NonReady is 0, so a default value reads as not ready.
		/// </summary>
		NonReady,
		Ready
	}
}
