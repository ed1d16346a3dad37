/// <summary>
/// Fills an infinite list with the backpack's avatar items for one body position. Each time the
/// page turns on, the position string stored in MainUIMediator.SelectObject chooses the filter
/// type. Refresh then passes the filtered backpack list to the populator.
/// </summary>
public class UIAvatarList : OBDATEC.UIObject {
    #region Variables

    /// <summary>
    /// 带有InfiniteListPopulator的GameObject
    /// </summary>
    public InfiniteListPopulator ItemPopulator;

    /// <summary>
    /// 当前筛选的部位类型
    /// </summary>
    private OBDATEC.Common.AvatarPosType _curFilterType;

    /// <summary>
    /// 玩家背包
    /// </summary>
    private OBDATEC.BackpackContainer _backpack;

    /// <summary>
    /// 装备部位
    /// </summary>
    private string _avatarPos;

    #endregion

    #region Properties

    /// <summary>
    /// Gets the backpack.
    /// </summary>
    /// <value>The backpack.</value>
    private OBDATEC.BackpackContainer Backpack {
        get {
            if (_backpack == null) {
                // The container is fetched once and cached. A null result is retried on the next
                // access.
                _backpack = OBDATEC.BasePlayerInfoMediator<OBDATEC.ContainerMediator>.Instance.GetContainer<OBDATEC.BackpackContainer>(_backPackName);
            }
            return _backpack;
        }
    }

    #endregion

    protected override void OnTurnOn()
    {
        SetFilterType();
        Refresh();
    }

    protected override void OnTurnOff()
    {
 
    }

    private void OnSlotUpdate(int avatarPosType, int operation)
    {
        Refresh();
    }

    #region Private Methods

    /// <summary>
    /// 设置FilterType
    /// </summary>
    private void SetFilterType()
    {
        // SelectObject must hold a string here. "Head" selects Hair, and a null or unmatched value
        // keeps the previous filter, which is the enum's default until a match occurs.
        _avatarPos = (string)OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectObject;
        switch (_avatarPos)
        {
            case "Head":
                _curFilterType = OBDATEC.Common.AvatarPosType.Hair;
                break;

            case "BodyUpper":
                _curFilterType = OBDATEC.Common.AvatarPosType.BodyUpper;
                break;

            case "BodyLower":
                _curFilterType = OBDATEC.Common.AvatarPosType.BodyLower;
                break;

            case "Waist":
                _curFilterType = OBDATEC.Common.AvatarPosType.Waist;
                break;

            case "Back":
                _curFilterType = OBDATEC.Common.AvatarPosType.Back;
                break;
        }
    }

    /// <summary>
    /// 添加道具
    /// </summary>
    private void Refresh()
    {
        // A missing backpack or populator is logged, and the list is left as it was.
        if (Backpack == null) {
            Zenlebex.Framework.Logging.CommonLogger.Error("[UIAvatarList.OnAddItem] Cannot find BackpackContainer");
            return;
        }

        if (ItemPopulator == null) {
            Zenlebex.Framework.Logging.CommonLogger.Error("[UIAvatarList.OnAddItem] ItemPopulator is null");
            return;
        }
		ItemPopulator.InitTableView (Backpack.GetAvatarList (_curFilterType));
    }

    #endregion
}
