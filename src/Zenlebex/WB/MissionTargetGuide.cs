using System.Collections.Generic;
using UnityEngine;

namespace Zenlebex.WB
{
	/// <summary>
	/// The guide quest's target: its title, goal, and the NPC to talk to.
	/// </summary>
	public class MissionTargetGuide : BaseMissionTargetController
	{
		public UILabel TitleLabel;

		public UILabel GoalLabel;

		public int NpcID;

		public void SetNpcID(string title, string goal, int npcID)
		{
			this.StartUpCheck();
			this.SetupVisiable();
			this.NpcID = npcID;
			if (this.TitleLabel != null)
			{
				this.TitleLabel.text = title;
			}
			if (this.GoalLabel != null)
			{
				this.GoalLabel.text = goal;
			}
			this.NumTweenPlay(true);
		}
	}
}
