using System.Collections.Generic;
using UnityEngine;

namespace Zenlebex.WB
{
	/// <summary>
	/// The raid target: seconds left and the points scored.
	/// </summary>
	public class MissionTargetRaidController : BaseMissionTargetController
	{
		public UILabel[] TimeLabels;

		public UILabel[] PointLabels;

		public void SetRaidInfo(int leftSecond, int point)
		{
			this.StartUpCheck();
			this.SetupVisiable();
			this.setLableNum(leftSecond, this.TimeLabels);
			this.setLableNum(point, this.PointLabels);
			this.NumTweenPlay(true);
		}
	}
}
