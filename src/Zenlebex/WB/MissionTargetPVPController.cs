using System.Collections.Generic;
using UnityEngine;

namespace Zenlebex.WB
{
	/// <summary>
	/// The PVP target: the values the battle sends, one label each, in order.
	/// </summary>
	public class MissionTargetPVPController : BaseMissionTargetController
	{
		public UILabel[] ValueLabels;

		public void SetPVPInfo(List<object> values)
		{
			this.StartUpCheck();
			this.SetupVisiable();
			for (int i = 0; this.ValueLabels != null && i < this.ValueLabels.Length && i < values.Count; i++)
			{
				this.ValueLabels[i].text = values[i].ToString();
			}
			this.NumTweenPlay(true);
		}
	}
}
