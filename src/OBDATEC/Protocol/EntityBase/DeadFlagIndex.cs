namespace OBDATEC.Protocol.EntityBase
{

	// If object is alive, or the actor will play die animation( cannot produce
	// action except for death etc.), then not allow CombatControl.

	public enum DeadFlagIndex : int {
		/// <summary>
		/// The type is int, not byte like the property codes. Live is 0, so a zeroed flag reads as
		/// alive.
		/// </summary>
		Live = 0,
		Dead = 1, // need revive from server
		DeadNeedShowUI = 2, //need show ui from server
		Error = 3, //this flag not allow cc to broad from server,and when actor's deadflag were this type,client won't run combatcontrol.
	}
}
