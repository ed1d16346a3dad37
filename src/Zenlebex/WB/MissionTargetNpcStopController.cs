namespace Zenlebex.WB
{
	/// <summary>
	/// The stop-the-NPC target: shown as the find-the-NPC target is (its name and, if asked, its distance).
	/// </summary>
	public class MissionTargetNpcStopController : MissionTargetNPCController
	{
		public void SetNPCStop(global::OBDATEC.MobInfoComponent target, string name, bool showDistance)
		{
			this.SetNPC(target, name, showDistance);
		}
	}
}
