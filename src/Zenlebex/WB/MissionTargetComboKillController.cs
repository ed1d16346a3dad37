/*
 * Shows combo-kill progress: score, combo count, and one of three multiplier badges chosen by
 * state. Each SetCombe call hides every badge, shows the badge for state 1 to 3 with its bonus
 * percent, and sets two deadlines from continuousTime. It also plays the tween and a burst effect
 * on changes. Update polls both deadlines: the earlier one, five seconds before the end, calls
 * _flashingNum, and the later one hides the badges and resets the remembered state and multiplier.
 * Start checks the Inspector references and hides the badge objects.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Zenlebex.WB
{
	public class MissionTargetComboKillController : BaseMissionTargetController
	{
		/// <summary>
		/// Score step between tween plays. SetCombe uses it as an integer modulus, so zero throws
		/// DivideByZeroException; the same holds for ComboGap.
		/// </summary>
		public int ScoreGap = 50;

		public int ComboGap = 1;

		public UILabel Scores;

		public GameObject CombosObj;

		public UILabel Combos;

		public GameObject S1NumObj;

		public UILabel S1Label;

		public GameObject S2NumObj;

		public UILabel S2Label;

		public GameObject S3NumObj;

		public UILabel S3Label;

		public GameObject BoomEffect;

		public float BoomEffectTime;

		private bool comboLimitOn;

		private DateTime comboLimit = DateTime.Now;

		private bool flashingTimeOn;

		private DateTime flashingTime = DateTime.Now;

		private int _lastState;

		/// <summary>
		/// Score at the last tween, rounded down to a multiple of ScoreGap.
		/// </summary>
		private int _lastTweenScore;

		private int _lastTweenCombo;

		/// <summary>
		/// Reset to 0 when the combo expires, so the next multiplier counts as a change.
		/// </summary>
		private double _lastScoreTimes;

		public void SetCombe(int state, int score, int combo, double scoreTimes, double continuousTime)
		{
			this.StartUpCheck();
			this.SetupVisiable();
			this.Scores.text = score.ToString();
			this.Combos.text = combo.ToString();
			this._allNumObjOff();
			this.comboLimitOn = true;
			this.comboLimit = DateTime.Now.AddSeconds(continuousTime);
			this.flashingTimeOn = true;
			bool timesChanged = false;
			// For example, continuousTime 8 sets flashing at now+3 and the limit at now+8; at 5 or
			// less, flashing is due at once.
			if (continuousTime - 5.0 > 0.0)
			{
				this.flashingTime = DateTime.Now.AddSeconds(continuousTime - 5.0);
			}
			else
			{
				this.flashingTime = DateTime.Now;
			}
			if (this._lastState != state)
			{
				this._lastState = state;
			}
			if (this._lastScoreTimes != scoreTimes)
			{
				this._lastScoreTimes = scoreTimes;
				timesChanged = true;
			}
			// States 1, 2 and 3 select badges S1, S2 and S3; any other state hides the combo group
			// and logs an error.
			if (state != 1)
			{
				if (state != 2)
				{
					if (state != 3)
					{
						this.CombosObj.SetActive(false);
						Debug.LogError(string.Concat(new object[]
						{
							"[MissionTargetComboKillController.SetCombe] Non-define state. state: ",
							state,
							", gameObject.name: ",
							base.gameObject.name
						}));
					}
					else
					{
						this.CombosObj.SetActive(true);
						this.S3NumObj.SetActive(true);
						this.S3Label.text = this._doubleToPrecentStr(scoreTimes);
					}
				}
				else
				{
					this.CombosObj.SetActive(true);
					this.S2NumObj.SetActive(true);
					this.S2Label.text = this._doubleToPrecentStr(scoreTimes);
				}
			}
			else
			{
				this.CombosObj.SetActive(true);
				this.S1NumObj.SetActive(true);
				this.S1Label.text = this._doubleToPrecentStr(scoreTimes);
			}
			// The burst plays only when the multiplier changed and is above 1.0.
			if (timesChanged && scoreTimes > 1.0)
			{
				this.PlayComboEffect();
			}
			// With ScoreGap 50, a last value of 100 and a score of 163, the difference is 63, so
			// the stored value becomes 150 and tween group 1 plays; the next play needs a score of
			// 200.
			if (score - this._lastTweenScore >= this.ScoreGap)
			{
				this._lastTweenScore = score - score % this.ScoreGap;
				this.NumTweenPlay(1, true);
			}
			if (combo - this._lastTweenCombo >= this.ComboGap)
			{
				// Only the tracker moves for combos; no tween is played here.
				this._lastTweenCombo = combo - combo % this.ComboGap;
			}
		}

		/// <summary>
		/// An overload of the base NumTweenPlay that first picks which tween group the PlayTween
		/// runs.
		/// </summary>
		public void NumTweenPlay(int i, bool isforward = true)
		{
			if (this.PlayTween != null)
			{
				this.PlayTween.tweenGroup = i;
				this.PlayTween.Play(isforward);
			}
		}

		public override void Start()
		{
			if (this.checkPublicAvailability())
			{
				return;
			}
		}

		private void Update()
		{
			// Each flag gates the other deadline: comboLimitOn guards the flashing time and is
			// cleared once that fires. flashingTimeOn guards the limit and is not cleared here, so
			// after the limit this branch repeats every frame until SetCombe sets a new one.
			if (this.comboLimitOn && DateTime.Now > this.flashingTime)
			{
				this.comboLimitOn = false;
				this._flashingNum();
			}
			if (this.flashingTimeOn && DateTime.Now > this.comboLimit)
			{
				this._allNumObjOff();
				this._lastState = int.MinValue;
				this._lastScoreTimes = 0.0;
			}
		}

		private bool checkPublicAvailability()
		{
			if (this.Scores == null)
			{
				Debug.LogError("[MissionTargetComboKillController.checkPublicAvailability] Scores is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			if (this.CombosObj == null)
			{
				Debug.LogError("[MissionTargetComboKillController.checkPublicAvailability] CombosObj is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			// The badge objects are hidden as each one passes its check, so an earlier failed
			// check leaves the later ones as they are in the scene.
			this.CombosObj.gameObject.SetActive(false);
			if (this.Combos == null)
			{
				Debug.LogError("[MissionTargetComboKillController.checkPublicAvailability] Combos is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			if (this.Scores == null)
			{
				Debug.LogError("[MissionTargetComboKillController.checkPublicAvailability] Scores is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			if (this.S1NumObj == null)
			{
				Debug.LogError("[MissionTargetComboKillController.checkPublicAvailability] S1NumObj is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			this.S1NumObj.gameObject.SetActive(false);
			if (this.S1Label == null)
			{
				Debug.LogError("[MissionTargetComboKillController.checkPublicAvailability] S1Label is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			if (this.S2NumObj == null)
			{
				Debug.LogError("[MissionTargetComboKillController.checkPublicAvailability] S2NumObj is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			this.S2NumObj.gameObject.SetActive(false);
			if (this.S2Label == null)
			{
				Debug.LogError("[MissionTargetComboKillController.checkPublicAvailability] S2Label is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			if (this.S3NumObj == null)
			{
				Debug.LogError("[MissionTargetComboKillController.checkPublicAvailability] S3NumObj is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			this.S3NumObj.gameObject.SetActive(false);
			if (this.S3Label == null)
			{
				Debug.LogError("[MissionTargetComboKillController.checkPublicAvailability] S3Label is null. gameObject.name: " + base.gameObject.name);
				UnityEngine.Object.Destroy(this);
				return true;
			}
			return false;
		}

		private void _allNumObjOff()
		{
			this.CombosObj.SetActive(false);
			this.S1NumObj.SetActive(false);
			this.S2NumObj.SetActive(false);
			this.S3NumObj.SetActive(false);
		}

		private string _doubleToPrecentStr(double scoreTimes)
		{
			// 1.5 gives "+50%". The int cast truncates toward zero, so 1.257 gives "+25%".
			return "+" + (int)(scoreTimes * 100.0 - 100.0) + "%";
		}

		private void _flashingNum()
		{
			// Logs only when _lastState is not 1 to 3, which includes int.MinValue after the combo
			// expires.
			int lastState = this._lastState;
			if (lastState != 1 && lastState != 2 && lastState != 3)
			{
				Debug.LogError(string.Concat(new object[]
				{
					"[MissionTargetComboKillController._flashingNum] Non-define state. _lastState: ",
					this._lastState,
					", gameObject.name: ",
					base.gameObject.name
				}));
			}
		}

		private void PlayComboEffect()
		{
			if (this.BoomEffect != null)
			{
				// An effect that is already active is switched off and on again, so its activation
				// starts over.
				if (this.BoomEffect.activeSelf)
				{
					base.StopCoroutine(this.HideBoomEffect());
					this.BoomEffect.SetActive(false);
				}
				this.BoomEffect.SetActive(true);
				base.StartCoroutine(this.HideBoomEffect());
			}
		}

		private IEnumerator HideBoomEffect()
		{
			// Hides the effect after BoomEffectTime seconds.
			yield return new WaitForSeconds(this.BoomEffectTime);
			this.BoomEffect.SetActive(false);
		}
	}
}
