/*
 * Shows a count against a maximum, each split into a tens label and a units label. SetCount runs
 * the base start-up check and visibility setup before writing any label, then plays the number
 * tween. Start checks that all four labels are assigned and destroys the component if one is
 * missing.
 */
using System;
using UnityEngine;

namespace Zenlebex.WB
{
	public class MissionTargetBoxController : BaseMissionTargetController
	{
		public UILabel ValueTens;

		public UILabel Value;

		public UILabel MaxTens;

		public UILabel Max;

		/// <summary>
		/// Shows two-digit counts, hiding the tens label when it is zero. 37 shows "3","7", and 7
		/// shows only "7". Above 99 the tens label gets the whole quotient, so 123 shows "12","3".
		/// </summary>
		public void SetCount(int value, int max)
		{
			this.StartUpCheck();
			this.SetupVisiable();
			// C# division and remainder truncate toward zero, so a negative count such as -37
			// gives tens -3, which hides the tens label, and units -7.
			int tensOfValue = value / 10;
			value %= 10;
			int tensOfMax = max / 10;
			max %= 10;
			if (tensOfValue > 0)
			{
				this.ValueTens.gameObject.SetActive(true);
				this.ValueTens.text = tensOfValue.ToString();
			}
			else
			{
				this.ValueTens.gameObject.SetActive(false);
			}
			// The units label is always shown, so zero reads "0".
			this.Value.gameObject.SetActive(true);
			this.Value.text = value.ToString();
			// The maximum follows the same rule as the count, so 5 shows only "5".
			if (tensOfMax > 0)
			{
				this.MaxTens.gameObject.SetActive(true);
				this.MaxTens.text = tensOfMax.ToString();
			}
			else
			{
				this.MaxTens.gameObject.SetActive(false);
			}
			this.Max.gameObject.SetActive(true);
			this.Max.text = max.ToString();
			this.NumTweenPlay(true);
		}

		public override void Start()
		{
			if (this.checkPublicAvailability())
			{
				return;
			}
		}

		/// <summary>
		/// Stops at the first missing label and returns true. Destroy removes only this component,
		/// not its game object.
		/// </summary>
		private bool checkPublicAvailability()
		{
			if (this.ValueTens == null)
			{
				Debug.LogError("[MissionTargetBoxController.checkPublicAvailability] ValueTens is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			if (this.Value == null)
			{
				Debug.LogError("[MissionTargetBoxController.checkPublicAvailability] Value is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			if (this.MaxTens == null)
			{
				Debug.LogError("[MissionTargetBoxController.checkPublicAvailability] MaxTens is null. gameObject.name: " + base.gameObject.name);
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
	}
}
