/// <summary>
/// 里面只有根据部位开启使用道具页面的方法，具体打开页面 和 对应父页面 的实现是通过 行为解决的
/// </summary>
public class UIAvatarPosButton : UIButton
{
    private OBDATEC.Protocol.ItemBase _currentItemBase;

    private string _currentPostType;
    
    /// <summary>
    /// 已经装上了装备的  ItemName
    /// </summary>
    private string _itemName;

    private UnityEngine.GameObject _toggleObject;

    private UILabel _buttonLabel;

    private bool _isOpen;

    /// <summary>
    /// 设置 ItemName， 和 PostType
    /// 通过点击 AvatarButton 可以获取该 Data 来展开不同部位的道具选择页面
    /// </summary>
    /// <param name="itemName"></param>
    public void SetUpAvatarData(string postType, string itemName, OBDATEC.Protocol.ItemBase itemBase = null)
    {
        // A null item marks the slot as empty. OnClick uses this to choose between the item-list
        // page and the equipped-item info page.
        _currentItemBase = itemBase;
        
        _currentPostType = postType;
        
        _itemName = itemName;
    }

    /// <summary>
    /// 用于设置按钮是否打开道具子页面
    /// </summary>
    public void SetToggle(bool isOpen)
    {
        _isOpen = isOpen;
        OBDATEC.UIUtility.ObjectSetActive(_toggleObject, isOpen, this);

        // 根据打开状态 变换文字
        if (isOpen)
        {
            // While the slot's page is open, the button shows label "1056" instead of the item
            // name.
            OBDATEC.UIUtility.SetLabelText(_buttonLabel, Localization.Get("1056"), this);
        }
        else
        {
            OBDATEC.UIUtility.SetLabelText(_buttonLabel, _itemName, this);
        }
    }

    #region MonoFuncs

    private void Start()
    {
        // These children are looked up once. If they are missing, SetToggle later passes null
        // objects to UIUtility.
        if (transform.Find("Item_Toggle"))
        {
            _toggleObject = transform.Find("Item_Toggle").gameObject;
        }
        else
        {
            UnityEngine.Debug.LogError("[UIAvatarPosButton.Start] Item_Toggle not found");
        }

        if (transform.Find("Item_Label"))
        {
            _buttonLabel = transform.Find("Item_Label").gameObject.GetComponent<UILabel>();
        }
        else
        {
            UnityEngine.Debug.LogError("[UIAvatarPosButton.Start] Item_Label not found");
        }
    }

    protected override void OnClick()
    {
        // The button's GameObject name becomes the selected slot key. It is read back as a string
        // by UIAvatarList and AvatarPageCallback, so object names must match those keys, for
        // example "BodyUpper".
        OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectObject = this.gameObject.name;

        //此时这个部位的道具已经存在
        if (_currentItemBase != null)
        {
            OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectItem = _currentItemBase;
            // The event is raised before this button toggles on, so the page can first close the
            // previously opened button.
            OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnCellChangedToSubAvatarInfo(_currentPostType, this);
            // Opening a page turns the open button off first, so a button still open here was
            // clicked to close its own page.
            SetToggle(!_isOpen);
        }
        else 
        {
            OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.OnAvatarPageCellChanged(_currentPostType, this);
            SetToggle(!_isOpen);
        }
    }
    #endregion
}
