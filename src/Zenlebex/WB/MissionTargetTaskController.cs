using System.Collections.Generic;
using UnityEngine;

namespace Zenlebex.WB
{
	/// <summary>
	/// The interactive-count target: the task's text and its count of max.
	/// </summary>
	public class MissionTargetTaskController : BaseMissionTargetController
	{
		public UILabel ProcessLabel;

		public UILabel[] CountLabels;

		public UILabel[] MaxLabels;

		public void SetInteractiveCountInfo(string process, int value, int max)
		{
			this.StartUpCheck();
			this.SetupVisiable();
			if (this.ProcessLabel != null)
			{
				this.ProcessLabel.text = process;
			}
			this.setLableNum(value, this.CountLabels);
			this.setLableNum(max, this.MaxLabels);
			this.NumTweenPlay(true);
		}
	}
}
