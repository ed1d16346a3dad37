/// <summary>
/// Shows a rotatable 3D preview of the player on a texture beside the avatar position page. Once
/// the opening tween finishes, a blocking panel goes up, and Init waits 0.1 s before asking
/// AvatarManager for the window instance. That callback stores the object and animator controller,
/// applies the weapon state and lowers the panel. Equip updates from MainUIMediator replace the
/// stored instance, dragging rotates it, and turning off unsubscribes and cleans up the instance.
/// </summary>
public class UIAvatarPosRight : OBDATEC.UIObject
{
    public UIButton SwitchButton;
    public UISprite SwitchSprite;
    public UnityEngine.Color TurnOnColor;
    public UnityEngine.Color TurnOffColor;
    public UITexture AvatarTexture;
    public UIEventListener RotationListener;
    public UnityEngine.GameObject EquipButton;
    public UnityEngine.GameObject RemoveButton;
    public UnityEngine.GameObject DropButton;

    public UnityEngine.GameObject WarningInfo;

    public UnityEngine.GameObject SwitchButtonObject;
    public UnityEngine.GameObject SubButton;

    private Zenlebex.Framework.MecanimeController _mecanime;
    private UnityEngine.GameObject _instance;

    /// <summary>
    /// Requires the controller set by Init's callback. State 0 switches the animator to layer 0,
    /// and any other state switches it to the layer of the player's weapon.
    /// </summary>
    public void SetWeaponState(int weaponState)
    {
        if (weaponState == 0)
        {
            _mecanime.OnSwitchWeapon(0);
            this.SwitchSprite.color = this.TurnOnColor;
        }
        else
        {
            _mecanime.OnSwitchWeapon(AvatarHelper.Instance.GetAinmatorLayer(CurrentPlayer.PlayerWeapon));
            this.SwitchSprite.color = this.TurnOffColor;
        }
    }

	public void ShowButton(bool isShowButton)
    {
        // The switch button and the sub button are always shown opposite to each other.
        OBDATEC.UIUtility.TurnAll(this.SwitchButtonObject, isShowButton, this);
        OBDATEC.UIUtility.TurnAll(this.SubButton, !isShowButton, this);
    }

	public void OnClickSubButton()
	{
        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.GroupManager = this.Manager;
		this.Manager.Change("SubAvatarEquipPage");
	}

    public override void OnTweenerForwardFinished()
    {
        Zenlebex.Framework.Singleton<OBDATEC.BlockingPanel>.Instance.TurnOn(OBDATEC.BlockingPanel.BlockingType.AvatarWindowInstance, 50);
        StartCoroutine(Init());
        base.OnTweenerForwardFinished();
    }

    protected override void OnTurnOn()
    {
        // Assigning rather than adding replaces any drag handler already on the listener.
        this.RotationListener.onDrag = new UIEventListener.VectorDelegate(this.OnInstanceDrag);
        this.SwitchSprite.color = CurrentPlayer.CurrnetWeaponState == 0 ? this.TurnOnColor : this.TurnOffColor;
        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnAvatarUpdate += OnAvatarUpdate;
    }

    protected override void OnTurnOff()
    {
        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnAvatarUpdate -= OnAvatarUpdate;
        OBDATEC.AvatarManager.Instance.CleanInstance();
    }

	private System.Collections.IEnumerator Init()
    {
		yield return new UnityEngine.WaitForSeconds(0.1f);
        OBDATEC.AvatarManager.Instance.SetNewWindowInstance(AvatarTexture, CurrentPlayer, delegate(UnityEngine.GameObject instance, Zenlebex.Framework.MecanimeController mecanime)
        {
            this._instance = instance;
            this._mecanime = mecanime;
            this.SetWeaponState(CurrentPlayer.CurrnetWeaponState);
            Zenlebex.Framework.Singleton<OBDATEC.BlockingPanel>.Instance.TurnOff(OBDATEC.BlockingPanel.BlockingType.AvatarWindowInstance);
        });
	}

    /// <summary>
    /// 换装事件响应函数
    /// </summary>
    private void OnAvatarUpdate(OBDATEC.Common.AvatarData avatarData, int posType)
    {
        AvatarEquipHelper.Instance.EquipOn(avatarData, false, delegate(UnityEngine.GameObject instance)
        {
            this._instance = instance;
        });
    }

    private void OnInstanceDrag(UnityEngine.GameObject go, UnityEngine.Vector2 delta)
    {
        if (this._instance)
        {
            // Rotates about the vertical axis through the instance's own position by -delta.x ×
            // deltaTime × RotationSpeed degrees, e.g. delta.x 10, deltaTime 0.02 and speed 50 turn
            // it by -10 degrees.
            this._instance.transform.RotateAround(this._instance.transform.position, UnityEngine.Vector3.up, -delta.x * UnityEngine.Time.deltaTime * OBDATEC.AvatarManager.Instance.RotationSpeed);
        }
    }
}
