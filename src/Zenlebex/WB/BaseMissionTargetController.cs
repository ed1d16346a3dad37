/*
 * Base MonoBehaviour for mission-target UI widgets. Subclass setters call StartUpCheck, which runs
 * Start on its first call, and SetupVisiable, which subscribes OnUIVisiable once to
 * UserInputManager's UI visibility event. OnUIVisiable then shows or hides the whole GameObject
 * for type-0 events, and OnDestroy unsubscribes. setLableNum spreads an integer over an array of
 * labels, one digit per label.
 */
using System;
using Zenlebex.Framework;
using UnityEngine;

namespace Zenlebex.WB
{
	public class BaseMissionTargetController : MonoBehaviour
	{
		public enum MissionTargetType
		{
			Telepoint,
			Time,
			Kill,
			Npc,
			Box,
			Boss,
			ComboKill,
			NpcFind,
			NpcProtect,
			NpcStop,
			NpcLeft,
			Damage,
			Guide,
			NPCAlive,
			Enemy,
			Raid,
			Task,
			PVP,
			Count
		}

		public BaseMissionTargetController.MissionTargetType Type = BaseMissionTargetController.MissionTargetType.Count;

		public UIPlayTween PlayTween;

		/// <summary>
		/// Set by StartUpCheck; protected so subclasses can read whether Start has been run through
		/// it.
		/// </summary>
		protected bool _isstart;

		private bool _issetup;

		/// <summary>
		/// Stays null until the first visibility event, so that first event is always applied.
		/// </summary>
		private bool? _isVisible;

		public void StartUpCheck()
		{
			if (this._isstart)
			{
				return;
			}
			this._isstart = true;
			this.Start();
		}

		public virtual void SetupVisiable()
		{
			// If the manager does not exist yet, _issetup stays false and a later call tries
			// again.
			if (!Framework.Singleton<UserInputManager>.IsExistInstance || this._issetup)
			{
				return;
			}
			this._issetup = true;
			// Drops any earlier registration of this handler before adding it.
			Framework.Singleton<UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(new Action<int, bool, string>(this.OnUIVisiable));
			Framework.Singleton<UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(new Action<int, bool, string>(this.OnUIVisiable));
		}

		public virtual void OnUIVisiable(int type, bool isVisible, string callerName)
		{
			if (type != 0)
			{
				return;
			}
			bool? isVisible2 = this._isVisible;
			// Skips a value that has already been applied; the null start state never matches.
			if (isVisible2.GetValueOrDefault() == isVisible && isVisible2.HasValue)
			{
				return;
			}
			this._isVisible = new bool?(isVisible);
			base.gameObject.SetActive(isVisible);
		}

		public virtual void NumTweenPlay(bool isforward = true)
		{
			if (this.PlayTween != null)
			{
				this.PlayTween.Play(isforward);
			}
		}

		public virtual void OnDestroy()
		{
			this.RemoveVisiableEvent();
		}

		public virtual void RemoveVisiableEvent()
		{
			if (!Framework.Singleton<UserInputManager>.IsExistInstance)
			{
				return;
			}
			Framework.Singleton<UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(new Action<int, bool, string>(this.OnUIVisiable));
		}

		public virtual void Start()
		{
		}

		/// <summary>
		/// labels[0] holds the ones digit. For example, 305 with four labels gives labels[0]="5",
		/// [1]="0", [2]="3", and [3] hidden. Inner zeros show because value is still positive, and
		/// 0 shows "0" in labels[0] only.
		/// </summary>
		protected void setLableNum(int value, UILabel[] labels)
		{
			int inputValue = value;
			for (int i = 0; i < labels.Length; i++)
			{
				if (value > 0 || i == 0)
				{
					labels[i].gameObject.SetActive(true);
					labels[i].text = (value % 10).ToString();
					value /= 10;
				}
				else
				{
					labels[i].gameObject.SetActive(false);
				}
			}
			// Anything left means there were more digits than labels; 12345 on four labels shows
			// 2345 and logs this warning.
			if (value > 0)
			{
				Debug.LogWarning(string.Concat(new object[]
				{
					"[BaseMissionTargetController.setLableNum] Digit excessive. inputValue: ",
					inputValue,
					", DigitMax: ",
					labels.Length
				}));
			}
		}
	}
}
