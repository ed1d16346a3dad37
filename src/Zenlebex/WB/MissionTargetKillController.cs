using System.Collections.Generic;
using UnityEngine;

namespace Zenlebex.WB
{
	/// <summary>
	/// The kill-count target: kills so far and the kills needed.
	/// </summary>
	public class MissionTargetKillController : BaseMissionTargetController
	{
		public UILabel[] CountLabels;

		public UILabel[] MaxLabels;

		public void SetCount(int count, int max)
		{
			this.StartUpCheck();
			this.SetupVisiable();
			this.setLableNum(count, this.CountLabels);
			this.setLableNum(max, this.MaxLabels);
			this.NumTweenPlay(true);
		}
	}
}
