/*
 * Shows an enemy-kill target as a count over a maximum, together with the enemy's localized name.
 * SetEnemyCount runs the first-use setup and visibility subscription, fills both labels, looks up
 * the name and plays the tween. The name is written only when enemyID is a key in the MobMainData
 * table and some spawned object carries a MobInfoComponent whose MobInfo has that MobID; otherwise
 * EnemyName keeps its previous text.
 */
using System;
using System.Collections.Generic;
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace Zenlebex.WB
{
	public class MissionTargetEnemyController : BaseMissionTargetController
	{
		public UILabel EnemyName;

		public UILabel Value;

		public UILabel Max;

		public void SetEnemyCount(int value, int max, int enemyID)
		{
			this.StartUpCheck();
			this.SetupVisiable();
			this.Value.gameObject.SetActive(true);
			this.Value.text = value.ToString();
			this.Max.gameObject.SetActive(true);
			// Value 3 with max 10 gives "3" and "/10".
			this.Max.text = "/" + max.ToString();
			this._setEnemyName(enemyID);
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
			if (this.EnemyName == null)
			{
				Debug.LogError("[MissionTargetBoxController.checkPublicAvailability] EnemyName is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			if (this.Value == null)
			{
				Debug.LogError("[MissionTargetBoxController.checkPublicAvailability] Value is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			if (this.Max == null)
			{
				Debug.LogError("[MissionTargetBoxController.checkPublicAvailability] Max is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			return false;
		}

		private void _setEnemyName(int enemyID)
		{
			// An unknown ID logs with this GameObject as context and leaves the name unchanged.
			if (!BaseData<int, MobMainData>.Data.ContainsKey(enemyID))
			{
				Debug.LogError("[MissionTargetEnemyController._setEnemyName] Invalid mobID in MobMainData. mobID: " + enemyID, base.gameObject);
				return;
			}
			// The loop does not stop at the first match; each match writes the same localized
			// name.
			foreach (KeyValuePair<int, GameObject> keyValuePair in Framework.Singleton<UnitySpawnContainer>.Instance.GameObjects)
			{
				GameObject value = keyValuePair.Value;
				// Unity's == also treats destroyed objects as null, so those are skipped too.
				if (!(value == null))
				{
					MobInfoComponent component = value.GetComponent<MobInfoComponent>();
					if (!(component == null))
					{
						// The direct cast throws if Info holds another type; a null Info passes
						// and is skipped below.
						MobInfo mobInfo = (MobInfo)component.Info;
						if (mobInfo != null)
						{
							if (mobInfo.MobID == enemyID)
							{
								this.EnemyName.text = Localization.Get(BaseData<int, MobMainData>.Data[enemyID].MobName);
							}
						}
					}
				}
			}
		}
	}
}
