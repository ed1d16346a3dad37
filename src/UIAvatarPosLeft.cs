/// <summary>
/// 设置角色界面Avatar子页面的脚本
/// 通过击按钮来打开对应部位的道具列表
/// 
/// 目前的实现方式：点击按钮之后 通过delegate来 传递 PosType 和 按钮 两个值给 behavior
/// </summary>
public class UIAvatarPosLeft : OBDATEC.UIObject
{
    public UIButton SwitchButton;
    public UILabel SwitchLabel;
    public UISprite[] AvatarPosIcon;
    public UILabel[] AvatarPosLabel;
    /// <summary>
    /// All the position arrays share one index, which is the key of the dictionaries below. Init
    /// indexes AvatarButton and AvatarPosLabel with every index of AvatarPosIcon, and
    /// SetWeaponState uses index 6 directly.
    /// </summary>
    public UIAvatarPosButton[] AvatarButton;

    public UnityEngine.Color GradientTopColor;
    public UnityEngine.Color EnableColor;

    private const string _weaponStateKey = "weaponState";

    /// <summary>
    /// Maps a position index to the localization key shown when that slot is empty. Index 1 has no
    /// entry, so Init skips it.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, string> _curPosNameDict = new System.Collections.Generic.Dictionary<int, string>
    {
        {6, "908"}, //武器
        {0, "616"}, //头发
        {2, "617"}, //上衣
        {3, "618"}, //下子
        {4, "619"}, //手套
        {5, "620"}, //披风
    };

    /// <summary>
    /// Maps a position index to the position key that is handed to the buttons and used by the
    /// key-based dictionaries.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, string> _posTypeToEquipPosKeyDict = new System.Collections.Generic.Dictionary<int, string>{
        {6, "Weapon"}, //武器
        {0, "Hair"}, //头发
        {2, "BodyUpper"}, //上衣
        {3, "BodyLower"}, //下子
        {4, "Waist"}, //手套
        {5, "Back"} //披风
    };

    private static System.Collections.Generic.Dictionary<string, string> _putOnIconDict = new System.Collections.Generic.Dictionary<string, string>{
        {"Weapon", "60630014"}, //武器
        {"Hair", "60630010"}, //头发
        {"BodyUpper", "60630011"}, //上衣
        {"BodyLower", "60630012"}, //下子
        {"Waist", "60630013"}, //手套
        {"Back", "60630014"} //披风
    };

    /// <summary>
    /// Holds the icon sprite for each position key, shown when that slot is empty.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, string> _takeOffIconDict = new System.Collections.Generic.Dictionary<string, string>{
        {"Weapon", "60630022"}, //武器
        {"Hair", "60630015"}, //头发
        {"BodyUpper", "60630016"}, //上衣
        {"BodyLower", "60630017"}, //下子
        {"Waist", "60630018"}, //手套
        {"Back", "60630019"} //披风
    };

    /// <summary>
    /// Maps a position key to the BinaryType applied to the item list in AvatarPageCallback, looked
    /// up with the mediator's SelectObject string.
    /// </summary>
    private static System.Collections.Generic.Dictionary<string, OBDATEC.BinaryType> _curPosKeyToBinaryTypeDict = new System.Collections.Generic.Dictionary<string, OBDATEC.BinaryType>{
        {"Weapon", OBDATEC.BinaryType.first}, //武器
        {"Hair", OBDATEC.BinaryType.Second}, //头发
        {"BodyUpper", OBDATEC.BinaryType.Third},
        {"BodyLower", OBDATEC.BinaryType.Fourth},
        {"Waist", OBDATEC.BinaryType.Fifth}, //手套
        {"Back", OBDATEC.BinaryType.Sixth} //披风
    };

    private class CacheIDAndSprite
    {
        public int ItemID;
        public UISprite Icon;
        
        public CacheIDAndSprite(int itemID, UISprite icon)
        {
            ItemID = itemID;
            Icon = icon;
        }
    }

	#region Variables

	[UnityEngine.SerializeField]
	private OBDATEC.SubAvatarItemInfo _subAvatarItemInfo;

	[UnityEngine.SerializeField]
	private UIAvatarPosRight _uiAvatarPosRight; 

	[UnityEngine.SerializeField]
	private OBDATEC.AvatarPageController _avatarPageController;

	/// <summary>
	/// Position key of the last opened sub-page. A click on the same key while its page is open
	/// closes the page instead of reopening it.
	/// </summary>
	private string _currentSelectPosType; 

	/// <summary>
	/// True while the empty-slot sub-page opened by OnAvatarPosOpenItemPage is showing.
	/// </summary>
	private bool _subAvatarButtonShow;

	/// <summary>
	/// True while the equipped-item sub-page opened by OnCellChangedToSubAvatarInfo is showing.
	/// </summary>
	private bool _isSubAvatarCheckEquipPage;

	/// <summary>
	/// The button whose toggle this page last turned on. It is turned off before another button
	/// takes its place.
	/// </summary>
	private UIAvatarPosButton _currentAvatarPosButton;
	#endregion 

 	/// <summary>
	/// 0开启 1关闭
	/// </summary>
	public void SetWeaponState(int weaponState)
	{
		// State 0 shows fixed text and a fixed icon in slot 6. Any other value shows the equipped
		// weapon's icon and name, with an empty sprite name when the icon table has no entry.
		if (weaponState == 0) 
		{
			SwitchLabel.text = "On";
            AvatarPosIcon[6].spriteName = "60630022";
            AvatarPosLabel[6].text = Localization.Get("908");
		} 
        else 
        {
			SwitchLabel.text = "Off";
            AvatarPosIcon[6].spriteName = OBDATEC.Common.BaseData<string, OBDATEC.Common.Icontable>.Data.ContainsKey(CurrentPlayer.PlayerWeapon.ToString())
                ? OBDATEC.Common.BaseData<string, OBDATEC.Common.Icontable>.Data[CurrentPlayer.PlayerWeapon.ToString()].IconID 
                : string.Empty;
            AvatarPosLabel[6].text = Localization.Get("N" + CurrentPlayer.PlayerWeapon.ToString());
		}
	}

	protected override void OnTurnOn()
	{
		Init ();
		// Init runs first, so slot 6 is then overwritten according to the current weapon state.
		SetWeaponState(CurrentPlayer.CurrnetWeaponState);
        // OnTurnOff removes these subscriptions, so each turn-on adds one handler per event.
        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnAvatarPageCellChanged += OnAvatarPosOpenItemPage;
		OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnCellChangedToSubAvatarInfo += OnCellChangedToSubAvatarInfo;
	}



	protected override void OnTurnOff()
	{
        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnAvatarPageCellChanged -= OnAvatarPosOpenItemPage;
        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnCellChangedToSubAvatarInfo -= OnCellChangedToSubAvatarInfo;
	}

    private void Init()
    {
        for (int i = 0; i < AvatarPosIcon.Length; i++)
        {
            // Indexes without a position key, a null icon or a null button are skipped.
            if (AvatarPosIcon[i] == null || !_posTypeToEquipPosKeyDict.ContainsKey(i) || AvatarButton[i] == null)
            {
                continue;
            }
            
			// AvatarEquipInfo holds a backpack slot for each position index, with -1 meaning
			// nothing is equipped.
			int itemMapInfo = OBDATEC.BasePlayerInfoMediator<OBDATEC.AvatarMediator>.Instance.AvatarEquipInfo[i];

            if (itemMapInfo != -1)
            {
                int itemID = BackPack.GetItem(itemMapInfo).ItemID;

                // An equipped slot shows the item name under the key "N" plus its ID, e.g. ID 5001
                // gives "N5001".
                this.AvatarPosLabel[i].text = Localization.Get("N" + itemID);

                this.AvatarPosLabel[i].color = this.EnableColor;

                this.AvatarPosLabel[i].gradientBottom = this.GradientTopColor;

                this.AvatarPosIcon[i].spriteName = OBDATEC.Common.BaseData<string, OBDATEC.Common.Icontable>.Data.ContainsKey(itemID.ToString())
                    ? OBDATEC.Common.BaseData<string, OBDATEC.Common.Icontable>.Data[itemID.ToString()].IconID 
                    : string.Empty;
                
                // Passing the item makes the button's click open the equipped-item sub-page. The
                // null passed for an empty slot makes it open the empty-slot sub-page instead.
                this.AvatarButton[i].SetUpAvatarData(_posTypeToEquipPosKeyDict[i], Localization.Get("N" + itemID), BackPack.GetItem(itemMapInfo));
            }
            else
            {
                this.AvatarPosLabel[i].text = Localization.Get(_curPosNameDict[i]);

                this.AvatarPosLabel[i].color = UnityEngine.Color.gray;

                this.AvatarPosLabel[i].gradientBottom = UnityEngine.Color.white;

                this.AvatarPosIcon[i].spriteName = _takeOffIconDict.ContainsKey(_posTypeToEquipPosKeyDict[i])
                    ? _takeOffIconDict[_posTypeToEquipPosKeyDict[i]]
                    : string.Empty;

                //传入 null 就代表 战斗道具栏位 上没有装备任何道具
                this.AvatarButton[i].SetUpAvatarData(_posTypeToEquipPosKeyDict[i], Localization.Get(_curPosNameDict[i]), null);
            }
        }

        //CheckEquipPage 显示按钮页面
        if (this.Manager.NowGroup == "SubAvatarEmptyCheckEquipPage")
        {
            // In the empty-slot page, the right side shows its sub button instead of the switch
            // button. In AvatarPosPage it shows the switch button, and the open position button is
            // closed.
            this._uiAvatarPosRight.ShowButton(false);
        }
        //EquipPage 时候显示按钮
        else if (this.Manager.NowGroup == "AvatarPosPage")
        {
            this._uiAvatarPosRight.ShowButton(true);

            //在每次刷新左边页面的时候 要把 当前的 按钮关闭
            if (this._currentAvatarPosButton != null)
            {
                _currentAvatarPosButton.SetToggle(false);
            }
            
        }

        //在每次刷新左边页面的时候重置变量值
        _isSubAvatarCheckEquipPage = false;

        // The equipped-item flag is cleared on every refresh, but the empty-slot flag is cleared
        // only when the group is AvatarPosPage.
        if (this.Manager.NowGroup == "AvatarPosPage")
        {
            this._subAvatarButtonShow = false;
        }
        
    }

    private void OnAvatarPosOpenItemPage(string selectPosType, UIAvatarPosButton clickButton)
    {
        //如果从看checkEquipPage 切换到子页面必然会打开 换装页面，避免重复打开或者流程的不通畅问题
        if (!(this._subAvatarButtonShow && (this._currentSelectPosType == selectPosType)))
        {
            this._subAvatarButtonShow = true;

            this._currentSelectPosType = selectPosType;

            //关闭上一次打开的按钮
            if (this._currentAvatarPosButton != null)
            {
                // The previous button is closed before the new one is recorded. The clicked button
                // toggles itself after this handler returns.
                _currentAvatarPosButton.SetToggle(false);
            }
            
            _currentAvatarPosButton = clickButton;

            OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectAvatarPos = this._currentSelectPosType;
            
            this.Manager.Change("SubAvatarEmptyCheckEquipPage");
        }
        //点击同 当前打开了子页面对应的Button ，代表此时想要关闭页面而不是转换打开页面
        else if (this._subAvatarButtonShow && (this._currentSelectPosType == selectPosType))
        {
            this.TurnToAvatarEquipPage();
            this._subAvatarButtonShow = false;
        }
    }

    private void OnCellChangedToSubAvatarInfo(string selectPosType, UIAvatarPosButton clickButton)
    {
        //如果从 换装页面 切换到子页面必然会打开 查看换装页面，避免重复打开或者流程的不通畅问题
        if (!(this._isSubAvatarCheckEquipPage && (this._currentSelectPosType == selectPosType)))
        {
            this._currentSelectPosType = selectPosType;
            
            this.Manager.Change("SubAvatarCheckEquipPage");
            this._isSubAvatarCheckEquipPage = true;
            
            //关闭上一次打开的按钮
            if (this._currentAvatarPosButton != null)
            {
                this._currentAvatarPosButton.SetToggle(false);
            }
            
            this._currentAvatarPosButton = clickButton;

            OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectAvatarPos = this._currentSelectPosType;

            this._avatarPageController.ResetSubAvatarInfo();
        }
        //点击同 当前打开了子页面对应的Button ，代表此时想要关闭页面而不是转换打开页面
        else if (this._isSubAvatarCheckEquipPage && (this._currentSelectPosType == selectPosType))
        {
            this.TurnToAvatarEquipPage();
            this._isSubAvatarCheckEquipPage = false;
        }
    }

	/// <summary>
	/// 显示为子道具页面
	/// </summary>
	private void AvatarPageCallback(UnityEngine.GameObject downloadedGameObject, System.Collections.Generic.List<object> paraObj)
	{
        // Configures the item list added to the downloaded BaseItemPage prefab for
        // single-selection avatar filtering.
        var contentListInstance = downloadedGameObject.AddComponent<OBDATEC.UIObjItemList>();

        contentListInstance.ListFilterUIType = OBDATEC.Common.FilterUIType.AvatarPage;

        contentListInstance.ListType = OBDATEC.ItemFilterType.Avatar;

        contentListInstance.CurFilterClickType = OBDATEC.FilterClickType.Single;

        contentListInstance.CurPageType = OBDATEC.PageType.AvatarPage;

        // SelectObject holds the clicked button's GameObject name, so the filter applies only when
        // that name is one of the position keys. Otherwise the error is logged and CurBinaryType
        // is not set.
        if (!_curPosKeyToBinaryTypeDict.ContainsKey(OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectObject.ToString()))
        {
            Zenlebex.Framework.Logging.CommonLogger.Error("[UIAvatarPosLeft.AvatarPageCallback] _curPosKeyToBinaryTypeDict not contain key [" + OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectObject.ToString() + "]");
            return;
        }

        contentListInstance.CurBinaryType = _curPosKeyToBinaryTypeDict[OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectObject.ToString()];
    }

	private void TurnToAvatarEquipPage()
	{
		//显示换装子页面
        StartCoroutine(Zenlebex.Framework.Singleton<OBDATEC.UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject,
                new OBDATEC.ResourceManager.GameObjectCallback(this.AvatarPageCallback),
                "ResourcesAB/CommonUINew/BaseItemPage", true));

		this.Manager.Change("AvatarEquipPage");
	}
}
