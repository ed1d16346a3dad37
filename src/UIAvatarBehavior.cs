/// <summary>
/// Displays one backpack item as a cell in an infinite list and handles its selection. Init fills
/// the icon, name, star sprite and child cells from an ItemBase. CellClicked publishes the item to
/// MainUIMediator and may preview it on the avatar. It also joins the mediator's selection-changed
/// event, so the next click on any cell turns this one off.
/// </summary>
public class UIAvatarBehavior : InfiniteItemBehavior {
    #region Variables

    /// <summary>
    /// UISprite星星
    /// </summary>
    public UISprite Stars;

    /// <summary>
    /// UISprite道具Icon
    /// </summary>
    public UISprite ItemIcon;

    public UILabel NameLabel;

    /// <summary>
    /// GameObject末尾选择
    /// </summary>
    public UnityEngine.GameObject Toggle;

    /// <summary>
    /// 星星资源
    /// </summary>
    public string StarSpriteName = "shopUI_star_0";

    public OBDATEC.BaseItemCell[] Displayers;

    /// <summary>
    /// 该Cell选中状态
    /// </summary>
    private bool _isSelected;

    /// <summary>
    /// 当前道具信息
    /// </summary>
    private OBDATEC.Protocol.ItemBase _curItemInfo;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="UIAvatarBehavior"/> is selected.
    /// </summary>
    /// <value><c>true</c> if selected; otherwise, <c>false</c>.</value>
    public bool Selected {
        get {
            return _isSelected;
        }
        set {
            _isSelected = value;
            if (Toggle != null) {
                Toggle.SetActive(_isSelected);
            }
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// 初始化道具
    /// </summary>
    public override void Init(object data) {
        // Data that is not an ItemBase leaves the cell contents untouched and shows quality 1.
        var quality = 1;
        if (data is OBDATEC.Protocol.ItemBase) {
            _curItemInfo = (OBDATEC.Protocol.ItemBase)data;
            foreach (var curItemCell in Displayers)
            {
                curItemCell.Init(_curItemInfo);
            }
            if (OBDATEC.Common.BaseData<string, OBDATEC.Common.Icontable>.Data
                .ContainsKey(_curItemInfo.ItemID.ToString()))
            {
                ItemIcon.spriteName = OBDATEC.Common.BaseData<string, OBDATEC.Common.Icontable>.Data[_curItemInfo.ItemID.ToString()].IconID;
            }
            else
            {
                // Items without an icon table entry fall back to a fixed generic icon.
                ItemIcon.spriteName = "shopUI_object_icon01";
            }

			if (NameLabel != null) {
				// The name key is "N" plus the item ID, e.g. ID 5001 reads the key "N5001".
				NameLabel.text = Localization.Get ("N" + _curItemInfo.ItemID);
			}

            quality = OBDATEC.ItemDataUtility.GetItemQuality(_curItemInfo.SrcType, _curItemInfo.ItemID);
        }
        SetStar(quality);
        Selected = false;
    }

    #endregion

    /// <summary>
    /// The order matters. Firing the selection-changed event first deselects and unsubscribes
    /// whichever cell was selected, including this one on a repeat click. Only then does this cell
    /// subscribe, so it is the only cell left registered.
    /// </summary>
    public void CellClicked()
    {
        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectObject = _curItemInfo;
		OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnItemBtnSelected.Invoke(_curItemInfo);
        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnCellSelectionChanged();
        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnCellSelectionChanged += OnSelectionChanged;

        // Items found in AvatarGroupData are previewed in the variant for the current player's
        // gender.
        if(OBDATEC.Common.BaseData<int, OBDATEC.Common.AvatarGroupData>.Data.ContainsKey(_curItemInfo.ItemID))
        {
            this.OnClickAvatarEquip(OBDATEC.Common.AvatarGroupData.GetAvatarDataByGender(
                _curItemInfo.ItemID,
                (int)((OBDATEC.MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo).PlayerGender)));
        }

        Selected = true;
    }

    protected void OnSelectionChanged()
    {
        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnCellSelectionChanged -= OnSelectionChanged;
        Selected = false;
    }

    #region Protected Methods

    /// <summary>
    /// 设置星星
    /// </summary>
    protected void SetStar(int i) {
        // Only qualities 1 to 5 change the sprite, e.g. quality 3 gives "shopUI_star_03"; any
        // other value keeps the previous sprite.
        if (Stars != null && i > 0 && i < 6) {
            Stars.spriteName = StarSpriteName + i;
            Stars.MakePixelPerfect();
        }
    }

    #endregion

    private void OnClickAvatarEquip(OBDATEC.Common.AvatarData avatarData)
    {
        // A null AvatarData is reported to the mediator as an error, and no avatar update is sent.
        // Otherwise the update carries the data's EquipPos.
        bool isAvatarError = avatarData == null;
        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnAvatarErrorGender(isAvatarError);

        if (!isAvatarError)
        {
            OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnAvatarUpdate(avatarData, avatarData.EquipPos);
        }
    }
}
