/*
 * Shows a damage target as a row of digit labels. SetDamage runs the first-use setup, subscribes
 * to visibility, writes the value one digit per label through setLableNum and plays the tween
 * forward. Start destroys this component when CountLabels is unassigned.
 */
using System;
using UnityEngine;

namespace Zenlebex.WB
{
	public class MissionTargetDamageController : BaseMissionTargetController
	{
		public UILabel[] CountLabels;

		public void SetDamage(int value)
		{
			this.StartUpCheck();
			this.SetupVisiable();
			this.setLableNum(value, this.CountLabels);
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
			if (this.CountLabels == null)
			{
				Debug.LogError("[MissionTargetDamageController.checkPublicAvailability] CountLabels is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			return false;
		}
	}
}
