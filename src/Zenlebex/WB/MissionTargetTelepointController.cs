using System.Collections.Generic;
using UnityEngine;

namespace Zenlebex.WB
{
	/// <summary>
	/// The go-to-the-telepoint target: only shows itself.
	/// </summary>
	public class MissionTargetTelepointController : BaseMissionTargetController
	{
		public void SetUp()
		{
			this.StartUpCheck();
			this.SetupVisiable();
			this.NumTweenPlay(true);
		}
	}
}
