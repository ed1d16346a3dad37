namespace Zenlebex.WB
{
	/// <summary>
	/// The protect-the-NPC target: shown as the find-the-NPC target is (its name and, if asked, its distance).
	/// </summary>
	public class MissionTargetNpcProtectController : MissionTargetNPCController
	{
		public void SetNPCProtect(global::OBDATEC.MobInfoComponent target, string name, bool showDistance)
		{
			this.SetNPC(target, name, showDistance);
		}
	}
}
