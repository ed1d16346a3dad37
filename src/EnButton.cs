/*
 * Drives a charge button whose fill sprite shows energy reported by the user-state events. A click
 * fires the button's onClick handlers only when energy has reached the maximum and neither the
 * guide action nor the classroom scene has disabled it. Start subscribes to value-change, launch,
 * UI-visibility and guide-action events on the UserInputManager singleton, and OnDestroy removes
 * them. After a launch, _discount and the launch timestamp make Update drain the fill over a
 * configured duration. While that drain runs, value changes are ignored unless the main player is
 * dead.
 */
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using OBDATEC;
using OBDATEC.Common;

/// <summary>
/// 读条
/// 回复需要显示UI和进度
/// 能量满的时候提示
/// </summary>

public class EnButton : UIButton
{
	private UISprite _sprite;
	private float _energy;
	/// <summary>
	/// Starts at 10000, the same scale Update uses for _discount. After OnSGValueChange it holds
	/// whatever max the event reported.
	/// </summary>
	private int _maxEnergy = 10000;
	private UISlider _slider;
	
	/// <summary>
	/// Remaining launch time on a 0..10000 scale. Any positive value marks the launched state, in
	/// which Update drains the fill and OnSGValueChange ignores normal updates.
	/// </summary>
	private float _discount;
	/// <summary>
	/// Moment of the last launch, from which Update measures elapsed seconds.
	/// </summary>
	private System.DateTime _time;
	/// <summary>
	/// Latest visibility passed to OnUIVisible. It gates the full-energy sound.
	/// </summary>
	private bool _visible;
    private bool _isEnableAction = true;

    /// <summary>
    /// Cleared in Start when the scene is a classroom. That blocks clicks and keeps the fill at
    /// zero.
    /// </summary>
    private bool _schoolEnable = true;

	public EnButton()
	{
		
	}

    //受引导控制
    public void ActionSet(int actionType, bool enable)
    {
        // Only guide action type 9 toggles click handling; other action types are ignored.
        if (actionType == 9)
        {
            SetEnableAction(enable);
        }
    }

    public void SetEnableAction(bool setenable)
    {
        _isEnableAction = setenable;
    }

    public void OnUIVisible( int type, bool visible, string callerName )
    {
		// Unity's overloaded == reports a destroyed component as null, so a callback arriving
		// after destruction unsubscribes instead of touching fields.
		if (this == null)
		{
			Singleton<UserInputManager>.Instance.UserState.RemoveSGChangeEvent(OnSGValueChange);
	        Singleton<UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisible);
            Singleton<UserInputManager>.Instance.UIEvent.RemoveActionEvent(ActionSet);
			return;
		}
		_visible = visible;
    }

    #region 点击反馈
    protected override void OnHover(bool isOver)
    {
        base.OnHover(isOver);


    }

    protected override void OnPress(bool isPressed)
    {
        base.OnPress(isPressed);


    }

    protected override void OnDragOver()
    {
        base.OnDragOver();
    }

    protected override void OnDragOut()
    {
        base.OnDragOut();
    }

    protected override void OnSelect(bool isSelected)
    {
        base.OnSelect(isSelected);
    }

    protected override void OnClick()
    {
        // The base OnClick is not called, so onClick handlers run only through this check: both
        // flags set and energy at or above the current maximum.
        if (_isEnableAction && _schoolEnable)
        {
            if( _energy >= _maxEnergy )
                EventDelegate.Execute(this.onClick);
        }
    }
    #endregion

    private void Start()
    {
		_sprite = GetComponentInChildren<UISprite>();
        _slider = GetComponent<UISlider>();
		// The slider component is disabled; the fill is driven directly through the sprite's
		// fillAmount.
		_slider.enabled = false;

		float value = 0.0f;
		_sprite.fillAmount = value;

		Singleton<UserInputManager>.Instance.UserState.AddSGChangeEvent(OnSGValueChange);
        Singleton<UserInputManager>.Instance.UIEvent.AddSGLaunchEvent(OnSGLaunch);
        Singleton<UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisible);
        Singleton<UserInputManager>.Instance.UIEvent.AddActionEvent(ActionSet);

        _schoolEnable = true;
        if (Singleton<SceneManager>.Instance.CurrentSceneType == SceneType.Classroom)
        {
            _schoolEnable = false;
        }
    }

	
	private void Update()
	{
        if (_schoolEnable)
        {
            if (_discount > 0)
            {
                // Example: with a 20-second duration and 5 seconds elapsed, _discount = 10000 *
                // (20 - 5) / 20 = 7500, so with _maxEnergy at 10000 the fill is 0.75.
                System.TimeSpan span = System.DateTime.Now - _time;

                //引导新手教程
                if (AvatarHelper.Instance.OnTutorial == 1)
                {
                    // During the tutorial the drain uses the skill mediator's tutorial duration
                    // instead of the configured constant.
                    _discount = 10000f * (SkillMediator.Instance.TutorialSVCDTime - (float)span.TotalSeconds) / SkillMediator.Instance.TutorialSVCDTime;
                }
                else
                {
                    _discount = 10000f * ((float)BaseData<string, Constant>.Data["SaviorModeLastTime"].Value01 - (float)span.TotalSeconds) / (float)BaseData<string, Constant>.Data["SaviorModeLastTime"].Value01;
                }

                // Clamping to zero ends the launched state, so this branch stops running until the
                // next launch.
                if (_discount < 0)
                {
                    _discount = 0;
                }

                _energy = (float)_discount;

                float value = (float)_energy / (float)_maxEnergy;
                _sprite.fillAmount = value;
            }
        }
        else
        {
            _sprite.fillAmount = 0;
        }
    }
	
	private void OnDestroy()
	{
		if(Singleton<UserInputManager>.IsExistInstance)
		{
			Singleton<UserInputManager>.Instance.UserState.RemoveSGChangeEvent(OnSGValueChange);
	        Singleton<UserInputManager>.Instance.UIEvent.RemoveSGLaunchEvent(OnSGLaunch);
            Singleton<UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisible);
            Singleton<UserInputManager>.Instance.UIEvent.RemoveActionEvent(ActionSet);
		}
	}
	
	private void OnSGValueChange(int cur, int max)
	{
		// While launched, incoming values are applied only if the main player is dead, which also
		// zeroes _discount and ends the drain early. A destroyed component is routed into this
		// branch by the this == null test.
		if (this == null || _discount > 0)
		{
            //引导结束  角色死亡
            if (!MainPlayerInfoComponent.Current.IsAlive())
            {
                _energy = cur;
                _maxEnergy = max;
                _discount = 0;
                float t = (float)_energy / (float)_maxEnergy;
                _sprite.fillAmount = t;
            }
        }
        else
        {
            if (_schoolEnable)
            {
                _energy = cur;
                _maxEnergy = max;
                float t = (float)_energy / (float)_maxEnergy;
                _sprite.fillAmount = t;

                // The sound plays on every value change that finds energy full while visible, not
                // only when it first becomes full.
                if (_energy >= _maxEnergy && _visible)
                {
                    AudioPrefabController.Instance.PlayAudio("S_UI_Savior_2", AudioPrefabController.AudioType.Sound, false);
                }
            }
            else
            {
                _sprite.fillAmount = 0;
            }
        }
	}
	
	private void OnSGLaunch()
	{
        //强制设置为有效，防止引导进入SG教程，数据还是灭亡保存下来的值。
        _discount = 10000;

		// Update measures the drain from this timestamp.
		_time = System.DateTime.Now;

		AudioPrefabController.Instance.PlayAudio( "S_UI_Savior_3", AudioPrefabController.AudioType.Sound, false );
	}
}
