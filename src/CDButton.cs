/*
 * A skill or item button that tracks its own cooldown, darkens itself with a radial mask and
 * forwards presses and clicks to the shared input manager. Start subscribes it to HP, SP,
 * cooldown, casting and UI visibility events on the UserInputManager singleton and finds its child
 * sprites and label by name. SetSkillName then binds a skill or usable-item ID and seeds the
 * cooldown. Update counts the cooldown down each frame and sets the mask fill from cooldown
 * progress or from any disabling flag. Subclasses plug in through the empty virtual hooks for the
 * countdown label, the end of cooldown and UI visibility.
 */
using System;
using CDTime;
using Common;
using Zenlebex.Framework;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using UnityEngine;

public class CDButton : UIButton
{
	public static CDButton CurrentBtn;

	public CirclePath CircleScript;

	public UILabel CountDownLabel;

	/// <summary>
	/// Seconds of cooldown left; Update lowers it by the frame time and resets it to _maxCDTime
	/// once it drops below zero.
	/// </summary>
	protected float _cdtime;

	protected bool _isCD;

	protected bool _isCasting;

	protected bool _isShowCDText;

	/// <summary>
	/// Value of _isShowCDText from the previous Update, so a change from true to false fires
	/// CDFinishAction exactly once.
	/// </summary>
	protected bool _prevIsShowCDText;

	protected bool _isVisible;

	protected int _skillID;

	protected int _groupID;

	protected bool _isDragOut;

	protected bool _isEnable = true;

	protected bool _isEnableAction = true;

	/// <summary>
	/// True only when current HP and SP both cover the skill's costs; while false the mask stays
	/// full and OnClick shows the SP-not-enough message instead of acting.
	/// </summary>
	protected bool _isSpEnough = true;

	private float _maxCDTime;

	private UISprite _sprite;

	private UISprite _maskSprite;

	private UISprite _bgsprite;

	private UILabel _count;

	private BtnItem _itemsc;

	private int _skillhp;

	private int _skillsp;

	private int _curhp;

	private int _cursp;

	/// <summary>
	/// Guards Start so the subscriptions and child lookups happen once, even though SetEnable also
	/// calls Start.
	/// </summary>
	private bool _isStarted;

	public bool IsCD
	{
		get
		{
			return _isCD;
		}
	}

	public virtual void Start()
	{
		if (!_isStarted)
		{
			_isStarted = true;
			Singleton<UserInputManager>.Instance.UserState.AddHpChangeEvent(OnHPValueChange);
			Singleton<UserInputManager>.Instance.UserState.AddMpChangeEvent(OnSPValueChange);
			Singleton<UserInputManager>.Instance.UIEvent.AddClickCDButtonEvent(CDTime);
			Singleton<UserInputManager>.Instance.UIEvent.AddCDButtonCasting(OnCasting);
			Singleton<UserInputManager>.Instance.UIEvent.AddCDButtonCancel(OnCanceling);
			// Child parts are found by GameObject name: "CDMask" becomes the darkened cooldown
			// overlay and "CDBG" the background; if no child matches, the field stays null and
			// later code skips it.
			UISprite[] sprites = GetComponentsInChildren<UISprite>();
			foreach (UISprite sprite in sprites)
			{
				if (sprite.name == "CDMask")
				{
					_maskSprite = sprite;
					_maskSprite.color = Color.black;
					_maskSprite.alpha = 0.74218f;
				}
				if (sprite.name == "CDBG")
				{
					_bgsprite = sprite;
				}
			}
			UILabel[] labels = GetComponentsInChildren<UILabel>();
			foreach (UILabel label in labels)
			{
				// This label shows the item stock that Refresh writes.
				if (label.name == "Count")
				{
					_count = label;
				}
			}
			_itemsc = GetComponent<BtnItem>();
			_sprite = GetComponent<UISprite>();
			CircleScript = GetComponentInParent<CirclePath>();
			Singleton<UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);
		}
	}

	/// <summary>
	/// Unsubscribes from the events Start joined and from the container item callback that
	/// SetSkillName adds for usable items.
	/// </summary>
	public void OnDestroy()
	{
		Singleton<UserInputManager>.Instance.UserState.RemoveSGChangeEvent(OnHPValueChange);
		Singleton<UserInputManager>.Instance.UserState.RemoveSGChangeEvent(OnSPValueChange);
		Singleton<UserInputManager>.Instance.UIEvent.RemoveClickCDButtonEvent(CDTime);
		Singleton<UserInputManager>.Instance.UIEvent.RemoveCDButtonCasting(OnCasting);
		Singleton<UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
		Singleton<UserInputManager>.Instance.UIEvent.RemoveCDButtonCancel(OnCanceling);
		BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback -= Refresh;
	}

	public void Update()
	{
		float maskFill = 0f;
		// The label hook runs before the countdown, so a subclass sees the time left as it stood
		// at the start of this frame.
		SetCountDownLabel();
		if (_isCD)
		{
			_cdtime -= Time.deltaTime;
			if (_cdtime < 0f)
			{
				maskFill = 0f;
				_isCD = false;
				// On expiry the remaining time returns to the full length and the text flag
				// clears, which the check below turns into one CDFinishAction call.
				_cdtime = _maxCDTime;
				_isShowCDText = false;
			}
			else
			{
				// Fill is the fraction of cooldown still left: with _maxCDTime 10 and _cdtime 2.5
				// it is 1 - 7.5/10 = 0.25.
				maskFill = 1f - (_maxCDTime - _cdtime) / _maxCDTime;
			}
		}
		// Any disabling state overrides cooldown progress and shows a fully covered button.
		if (!_isEnable || !_isEnableAction || !_isSpEnough || _isCasting)
		{
			maskFill = 1f;
		}
		if (_maskSprite != null)
		{
			_maskSprite.fillAmount = maskFill;
		}
		if (_prevIsShowCDText && !_isShowCDText)
		{
			CDFinishAction();
		}
		_prevIsShowCDText = _isShowCDText;
	}

	public void OnCasting()
	{
		_isCasting = true;
	}

	public void OnCanceling()
	{
		_isCasting = false;
	}

	public void Refresh()
	{
		if (_count != null)
		{
			// Only usable-item IDs show a stock count; skills get an empty label.
			if (BaseData<int, UsableItemData>.Data.ContainsKey(_skillID))
			{
				_count.text = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(_skillID, ItemFilterType.Usable).ToString();
			}
			else
			{
				_count.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Looks the ID up first as a usable item, then as a skill. Items have no HP/SP cost and take
	/// their group from the skill the item triggers. Skills read their costs from SkillDamageData
	/// and restore a cooldown recorded in CDManager. A positive ID found in neither table only logs
	/// an error, but the sprites are set in every case.
	/// </summary>
	public void SetSkillName(int skillID, string id, string bgid, float maxcdTime, float cdtime)
	{
		_skillID = skillID;
		if (BaseData<int, UsableItemData>.Data.ContainsKey(skillID))
		{
			_skillhp = 0;
			_skillsp = 0;
			_groupID = BaseData<int, SkillMainData>.Data[BaseData<int, UsableItemData>.Data[skillID].SkillID].GroupID;
			BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback += Refresh;
			SetMAXCDTime(maxcdTime);
			SetCDTime(cdtime);
		}
		else if (BaseData<int, SkillMainData>.Data.ContainsKey(_skillID))
		{
			_groupID = BaseData<int, SkillMainData>.Data[_skillID].GroupID;
			if (BaseData<int, SkillDamageData>.Data.ContainsKey(_skillID))
			{
				_skillhp = BaseData<int, SkillDamageData>.Data[_skillID].ConsumeHP;
				_skillsp = (int)SkillCommon.FindParam(BaseData<int, SkillDamageData>.Data[_skillID].ConsumeSP, null);
			}
			else
			{
				Debug.LogError("[CDButton.SetSkillName] Invalid _skillID in SkillDamageData. _skillID: " + _skillID);
				_skillhp = 0;
				_skillsp = 0;
			}
			if (_curhp >= _skillhp && _cursp >= _skillsp)
			{
				_isSpEnough = true;
			}
			else
			{
				_isSpEnough = false;
			}
			// A recorded last use overrides the passed times: remaining seconds are trigger time
			// plus cooldown length minus now, so a 10 s cooldown triggered 4 s ago leaves 6 s.
			cddata skillLastTime = CDManager.GetSkillLastTime(_skillID);
			if (skillLastTime != null)
			{
				_maxCDTime = skillLastTime.Cdtime;
				TimeSpan timeSpan = skillLastTime.TriggerTime.AddSeconds(_maxCDTime) - DateTime.Now;
				_cdtime = (float)timeSpan.TotalSeconds;
				if (_cdtime > 0f)
				{
					_isCD = true;
					_isShowCDText = true;
				}
				else
				{
					_isCD = false;
					_isShowCDText = false;
				}
				Refresh();
			}
			else
			{
				// SetCDTime marks the button as cooling down even for a time of zero; Update then
				// clears it on the first frame the counter goes negative.
				SetMAXCDTime(maxcdTime);
				SetCDTime(cdtime);
			}
		}
		else if (_skillID > 0)
		{
			Debug.LogError("[CDButton.SetSkillName] Invalid _skillID in SkillMainData and UsableItemData. _skillID: " + _skillID);
		}
		if (_sprite != null)
		{
			_sprite.spriteName = id;
		}
		// A background ID of "0" keeps the current background sprite.
		if (_bgsprite != null && bgid != "0")
		{
			_bgsprite.spriteName = bgid;
		}
		Refresh();
	}

	public void SetEnable(bool setenable)
	{
		// Calling Start here ensures the mask sprite has been looked up even if this runs before
		// Unity calls Start.
		Start();
		if (!setenable && _maskSprite != null)
		{
			_maskSprite.fillAmount = 1f;
		}
		_isEnable = setenable;
	}

	public void SetEnableAction(bool setenable)
	{
		if (!setenable && _maskSprite != null)
		{
			_maskSprite.fillAmount = 1f;
		}
		_isEnableAction = setenable;
	}

	public float GetMAXCDTime()
	{
		return _maxCDTime;
	}

	public float GetCDTime()
	{
		return _cdtime;
	}

	/// <summary>
	/// Both setters clamp negatives to zero and leave the values of a running cooldown untouched;
	/// only SetCDTime also sets _isCD.
	/// </summary>
	public void SetMAXCDTime(float time)
	{
		if (time < 0f)
		{
			time = 0f;
		}
		if (!_isCD)
		{
			_maxCDTime = time;
		}
	}

	public void SetCDTime(float time)
	{
		if (time < 0f)
		{
			time = 0f;
		}
		if (!_isCD)
		{
			_cdtime = time;
		}
		_isCD = true;
	}

	/// <summary>
	/// Ends a running cooldown at once; clearing the text flag makes the next Update call
	/// CDFinishAction.
	/// </summary>
	public void ResetCDTime()
	{
		if (_isCD)
		{
			_cdtime = 0f;
			_isCD = false;
			_isShowCDText = false;
		}
	}

	/// <summary>
	/// Handles the cooldown-button event: every event clears the casting flag, and a positive time
	/// starts the cooldown when either the skill or its group matches, so one use can put a whole
	/// group on cooldown. The time is passed to CDManager.UseSkill cast to int.
	/// </summary>
	public void CDTime(int skillID, int groupID, float time)
	{
		_isCasting = false;
		if (time > 0f && (_skillID == skillID || _groupID == groupID))
		{
			CDManager.UseSkill(skillID, (int)time);
			_maxCDTime = time;
			_cdtime = time;
			_isCD = true;
			_isShowCDText = true;
			Refresh();
		}
	}

	public virtual void HideButtonAction()
	{
	}

	/// <summary>
	/// Per-frame hook called at the start of Update; empty here.
	/// </summary>
	public virtual void SetCountDownLabel()
	{
	}

	/// <summary>
	/// Called once when the countdown text flag turns off.
	/// </summary>
	public virtual void CDFinishAction()
	{
	}

	protected virtual void OnUIVisiable(int type, bool isVisible, string callerName)
	{
	}

	/// <summary>
	/// Re-applies the mask tint each time the button is enabled.
	/// </summary>
	protected override void OnEnable()
	{
		if (_maskSprite != null)
		{
			_maskSprite.color = Color.black;
			_maskSprite.alpha = 0.74218f;
		}
	}

	protected override void OnHover(bool isOver)
	{
		base.OnHover(isOver);
	}

	/// <summary>
	/// Ignored while disabled. A press resets the drag state and is forwarded only when the main
	/// player may use buttons, but a release is always forwarded, carrying whether the pointer left
	/// the button and whether it is cooling down.
	/// </summary>
	protected override void OnPress(bool isPressed)
	{
		if (_isEnable && _isEnableAction)
		{
			if (isPressed)
			{
				_isDragOut = false;
			}
			if (isPressed)
			{
				if (MainPlayerInfoComponent.Current != null && MainPlayerInfoComponent.Current.IsCanUseCDButton)
				{
					Singleton<UserInputManager>.Instance.UIEvent.PressCDButton(_skillID, isPressed, _isDragOut, _isCD);
				}
			}
			else
			{
				Singleton<UserInputManager>.Instance.UIEvent.PressCDButton(_skillID, isPressed, _isDragOut, _isCD);
			}
			base.OnPress(isPressed);
		}
	}

	protected override void OnDragOver()
	{
		_isDragOut = false;
		base.OnDragOver();
	}

	protected override void OnDragOut()
	{
		_isDragOut = true;
		base.OnDragOut();
	}

	protected override void OnSelect(bool isSelected)
	{
		base.OnSelect(isSelected);
	}

	/// <summary>
	/// Checks run in order: missing HP/SP shows a message even during cooldown, a cooldown blocks
	/// silently, then the onClick delegates and the item hook run only if enabled, not casting and
	/// allowed for the main player.
	/// </summary>
	protected override void OnClick()
	{
		if (!_isSpEnough)
		{
			MessageManager.Instance.SendMessage(SystemMessageType.SPNotEnough);
			return;
		}
		if (_isCD)
		{
			return;
		}
		if (_isEnable && _isEnableAction && !_isCasting && MainPlayerInfoComponent.Current != null && MainPlayerInfoComponent.Current.IsCanUseCDButton)
		{
			EventDelegate.Execute(onClick);
			if (_itemsc != null)
			{
				_itemsc.OnClickItem(_skillID);
			}
		}
	}

	private void OnHPValueChange(int cur, int max)
	{
		// Unity's overloaded null check is true for a destroyed button, whose event handlers are
		// then removed.
		if (this == null)
		{
			Singleton<UserInputManager>.Instance.UserState.RemoveSGChangeEvent(OnHPValueChange);
			Singleton<UserInputManager>.Instance.UserState.RemoveSGChangeEvent(OnSPValueChange);
			Singleton<UserInputManager>.Instance.UIEvent.RemoveClickCDButtonEvent(CDTime);
			Singleton<UserInputManager>.Instance.UIEvent.RemoveCDButtonCasting(OnCasting);
			Singleton<UserInputManager>.Instance.UIEvent.RemoveCDButtonCancel(OnCanceling);
		}
		_curhp = cur;
		// Only the HP side can turn the flag false here; turning it true requires both HP and SP
		// to cover the costs.
		if (_isSpEnough)
		{
			if (_curhp < _skillhp)
			{
				_isSpEnough = false;
			}
		}
		else if (_curhp >= _skillhp && _cursp >= _skillsp)
		{
			_isSpEnough = true;
		}
	}

	private void OnSPValueChange(int cur, int max)
	{
		if (this == null)
		{
			Singleton<UserInputManager>.Instance.UserState.RemoveSGChangeEvent(OnHPValueChange);
			Singleton<UserInputManager>.Instance.UserState.RemoveSGChangeEvent(OnSPValueChange);
			Singleton<UserInputManager>.Instance.UIEvent.RemoveClickCDButtonEvent(CDTime);
			Singleton<UserInputManager>.Instance.UIEvent.RemoveCDButtonCasting(OnCasting);
			Singleton<UserInputManager>.Instance.UIEvent.RemoveCDButtonCancel(OnCanceling);
		}
		_cursp = cur;
		if (_isSpEnough)
		{
			if (_cursp < _skillsp)
			{
				_isSpEnough = false;
			}
		}
		else if (_cursp >= _skillsp && _curhp >= _skillhp)
		{
			_isSpEnough = true;
		}
	}

	private void OnDrag(Vector2 delta)
	{
	}
}
