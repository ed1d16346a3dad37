using System.Collections.Generic;
using UnityEngine;

namespace Zenlebex.WB
{
	/// <summary>
	/// The NPCs-left target: how many are left; the distance label shows only if asked.
	/// </summary>
	public class MissionTargetNpcLeftController : BaseMissionTargetController
	{
		public UILabel[] CountLabels;

		public UILabel DistanceLabel;

		public void SetNpcLeft(int left, bool showDistance)
		{
			this.StartUpCheck();
			this.SetupVisiable();
			this.setLableNum(left, this.CountLabels);
			if (this.DistanceLabel != null)
			{
				this.DistanceLabel.gameObject.SetActive(showDistance);
			}
			this.NumTweenPlay(true);
		}
	}
}
