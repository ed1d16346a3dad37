/*
 * Shows a boss target as two rows of digit labels, one for the current count and one for the
 * maximum. SetCount runs the first-use setup, subscribes to visibility, writes both numbers
 * through setLableNum and plays the tween forward. Start destroys the component if either array is
 * unassigned.
 */
using System;
using UnityEngine;

namespace Zenlebex.WB
{
	public class MissionTargetBossController : BaseMissionTargetController
	{
		public UILabel[] Value;

		public UILabel[] Max;

		public void SetCount(int value, int max)
		{
			this.StartUpCheck();
			this.SetupVisiable();
			this.setLableNum(value, this.Value);
			this.setLableNum(max, this.Max);
			this.NumTweenPlay(true);
		}

		public override void Start()
		{
			if (this.checkPublicAvailability())
			{
				return;
			}
		}

		private bool checkPublicAvailability()
		{
			if (this.Value == null)
			{
				Debug.LogError("[MissionTargetBossController.checkPublicAvailability] Value is null. gameObject.name: " + base.gameObject.name);
				// Destroys only this component, not its GameObject.
				UnityEngine.Object.Destroy(this);
				return true;
			}
			if (this.Max == null)
			{
				Debug.LogError("[MissionTargetBossController.checkPublicAvailability] Max is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			return false;
		}
	}
}
