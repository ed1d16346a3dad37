/*
 * Builds the guild management list, with pending appliers first and sorted members after them, in
 * one infinite list. Turning on requests the applier list by RPC and subscribes to four mediator
 * events; turning off unsubscribes all four. Each event decodes the latest guild data and rebuilds
 * the list. A member-data update instead sets a flag, so the next Update shows a blocking loading
 * animation whose finish callback does the rebuild. A player whose guild position reads 0 is sent
 * back to the init menu instead.
 */
using Zenlebex.Framework;
using Protocol;
using System.Collections;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Protocol;

public class UIClassManageMemberList : UIObject
{
    #region Field
    /// <summary>
    /// Group name passed to Manager.Change to leave this page.
    /// </summary>
    private const string _initMenu = "InitMenu";
    public InfiniteListPopulator ItemPopulator;
    private List<Dictionary<string,object>> _guildApplierList;
    private List<Dictionary<string, object>> _memberDictList;
    private ArrayList _guildArrayList;
    private ArrayList _sortedList;
    private PlayerInfo _currentPlayer;
    private GuildData _guildData;
    private float _animationDuration = 0.5f;
    private bool _isPlayAnimation;
    /// <summary>
    /// Makes a burst of member-data updates schedule only one loading animation;
    /// RefreshClassManageList clears it once the refresh has run.
    /// </summary>
    private bool _isReceveRPC;

    #endregion
    protected override void OnTurnOn()
    {
        //Get list data
        if (_guildApplierList == null)
        {
            _guildApplierList = new List<Dictionary<string, object>>();
        }

        if (_guildArrayList == null)
        {
            _guildArrayList = new ArrayList();
        }

        _currentPlayer = (MainPlayerInfoComponent.Current.Info as PlayerInfo);
        _currentPlayer.SendRPCGuildGetApplier();

        //Regist event
        MainUIMediator.Instance.OnGuildMemberDataUpdate += OnGuildPositionChanged;
        MainUIMediator.Instance.OnGuildApplierListUpdate += OnGuildApplierListUpdate;
        MainUIMediator.Instance.OnGuildManagePageListUpdate += OnManagePageListUpdate;
        MainUIMediator.Instance.OnGuildApplierReplied += OnGuildApplierReplied;

        // The first Update after opening plays the loading animation, which then builds the list.
        _isPlayAnimation = true;

    }

    protected override void OnTurnOff()
    {
        MainUIMediator.Instance.OnGuildMemberDataUpdate -= OnGuildPositionChanged;
        MainUIMediator.Instance.OnGuildApplierListUpdate -= OnGuildApplierListUpdate;
        MainUIMediator.Instance.OnGuildManagePageListUpdate -= OnManagePageListUpdate;
        MainUIMediator.Instance.OnGuildApplierReplied -= OnGuildApplierReplied;
    }

    private void OnGuildLeaderChanged()
    {
        Manager.Change(_initMenu);
    }

    private void OnGuildPositionChanged(string memberName)
    {
        // Reads the static rank recorded by the last confirmed change in a member cell; if that
        // change made someone leader, the page returns to the init menu instead of refreshing.
        if (UIClassManageMemeberListBehavior.LastChangedPositionValue == UIClassHelper.LeaderRank)
        {
            Manager.Change(_initMenu);
            return;
        }

        if (!_isReceveRPC)
        {
            _isReceveRPC = true;
            _isPlayAnimation = true;
        }
    }

    private void OnManagePageListUpdate()
    {
        _guildData = GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
        RefreshManagePageList();
    }

    private void OnGuildApplierListUpdate(string guildApplierList)
    {
        _guildApplierList = ListOfDictCodec.Decode(guildApplierList);
        _guildData = GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
        RefreshManagePageList();
    }

    private void OnGuildApplierReplied(string applierName)
    {
        _guildData = GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);

        // Removes only the first applier whose role_name matches; the list is rebuilt whether or
        // not a match is found.
        for (int i = 0; i < _guildApplierList.Count; i++)
        {
            Dictionary<string, object> _newMemberDictData = _guildApplierList[i];
            if (applierName == _newMemberDictData["role_name"].ToString())
            {
                _guildApplierList.RemoveAt(i);
                break;
            }
        }

        RefreshManagePageList();

    }

    /// <summary>
    /// Appliers are added before members, so with 2 appliers and 5 members the table gets 7 rows
    /// and rows 0–1 are applier cells.
    /// </summary>
    private void RefreshManagePageList()
    {
        if (ItemPopulator != null)
        {
            _guildArrayList.Clear();

            _memberDictList = UIClassHelper.GetMemberDictList(_guildData, _currentPlayer.PlayerName);
            _sortedList = UIClassHelper.GetSortedMemberList(_memberDictList, new UIClassMemberComparer());

            AddMemberCellToGuildArrayList(_guildApplierList);
            AddMemberCellToGuildArrayList(_sortedList);

            // The authority flag must be set before InitTableView, because each member cell reads
            // it in SetCellSubMenuStatus while it initialises.
            UIClassManageMemeberListBehavior.SetChangeRankAuthority(IsHaveChangeRankAuthority());

            ItemPopulator.ClearAllTableChild();
            ItemPopulator.InitTableView(_guildArrayList, true);
        }
    }

    /// <summary>
    /// Appends the items in order to the shared _guildArrayList, which RefreshManagePageList clears
    /// first.
    /// </summary>
    private void AddMemberCellToGuildArrayList(IList list)
    {
        if (list.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                _guildArrayList.Add(list[i]);
            }
        }
    }

    private bool IsHaveChangeRankAuthority()
    {
        return UIClassHelper.IsCurrentPlayerGuildPositionMatchValue(_guildData, _currentPlayer.PlayerName, UIClassHelper.LeaderRank.ToString());
    }

    /// <summary>
    /// The flag is cleared at once, so each request plays the animation a single time.
    /// </summary>
    void Update()
    {
        if (_isPlayAnimation)
        {
            _isPlayAnimation = false;
            // Position 0 is returned both for the lowest position and for a player missing from
            // MemberDict; either way the page closes back to the init menu.
            if (PlayerGuildPositionCheck() == 0)
            {
                Manager.Change(_initMenu);
                return;
            }

            // The blocking panel stays on until RefreshClassManageList turns it off from the
            // animation's finish callback.
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);
            UIAnimationPlayer.Instance.SetFinishCallBack(UIAnimationPlayer.UIAnimationType.AnimationUI_Loading, () => RefreshClassManageList());
            UIAnimationPlayer.Instance.SetDelatFinishTime(UIAnimationPlayer.UIAnimationType.AnimationUI_Loading, _animationDuration);
            UIAnimationPlayer.Instance.PlayAnimation("AnimationUI_ClassLoading", UIAnimationPlayer.UIAnimationType.AnimationUI_Loading);
            
        }

    }

    private void RefreshClassManageList()
    {
        _isReceveRPC = false;
        _guildData = GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
        RefreshManagePageList();

        Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
    }

    private int PlayerGuildPositionCheck()
    {
        int pos = 0;
        // Decodes fresh guild data, so _guildData is replaced before the animation starts.
        _guildData = GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
        Dictionary<string, object> _playerDict;
        if (_guildData.MemberDict.TryGetValue(CurrentPlayer.PlayerName, out _playerDict))
        { pos = (int)_playerDict["guild_pos"]; }
        return pos;
    }

}
