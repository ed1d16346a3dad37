using System.Collections.Generic;
using UnityEngine;

namespace Zenlebex.WB
{
	/// <summary>
	/// The find-the-NPC target: its name and, if asked, its distance.
	/// </summary>
	public class MissionTargetNPCController : BaseMissionTargetController
	{
		public UILabel NameLabel;

		public UILabel DistanceLabel;

		private global::OBDATEC.MobInfoComponent _target;

		private bool _showDistance;

		public void SetNPC(global::OBDATEC.MobInfoComponent target, string name, bool showDistance)
		{
			this.StartUpCheck();
			this.SetupVisiable();
			this._target = target;
			this._showDistance = showDistance;
			if (this.NameLabel != null)
			{
				this.NameLabel.text = name;
			}
			if (this.DistanceLabel != null)
			{
				this.DistanceLabel.gameObject.SetActive(showDistance);
			}
			this.NumTweenPlay(true);
		}

		/// <summary>
		/// The distance from the main player to the NPC, in whole metres, while it is shown.
		/// </summary>
		public void Update()
		{
			if (!this._showDistance || this._target == null || this.DistanceLabel == null || global::OBDATEC.MainPlayerInfoComponent.Current == null)
			{
				return;
			}
			float distance = Vector3.Distance(global::OBDATEC.MainPlayerInfoComponent.Current.transform.position, this._target.transform.position);
			this.DistanceLabel.text = ((int)distance).ToString() + "m";
		}
	}
}
