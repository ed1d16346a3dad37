using System.Collections.Generic;
using UnityEngine;

namespace Zenlebex.WB
{
	/// <summary>
	/// The keep-NPCs-alive target: alive count of max, the rule's text, the NPC's name and the number that must live.
	/// </summary>
	public class MissionTargetNPCAlive : BaseMissionTargetController
	{
		public UILabel[] CountLabels;

		public UILabel[] MaxLabels;

		public UILabel[] PassLabels;

		public UILabel TypeLabel;

		public UILabel NameLabel;

		public void SetNPCAlive(int count, int max, string type, string name, int pass)
		{
			this.StartUpCheck();
			this.SetupVisiable();
			this.setLableNum(count, this.CountLabels);
			this.setLableNum(max, this.MaxLabels);
			this.setLableNum(pass, this.PassLabels);
			if (this.TypeLabel != null)
			{
				this.TypeLabel.text = type;
			}
			if (this.NameLabel != null)
			{
				this.NameLabel.text = name;
			}
			this.NumTweenPlay(true);
		}
	}
}
