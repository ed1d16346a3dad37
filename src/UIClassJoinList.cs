/*
 * Shows the joinable guild list ten entries at a time. Turning on resets the page window,
 * subscribes to the mediator's refresh, list and search members, and requests the list by RPC; the
 * reply arrives in OnGuildListUpdate, which decodes it and shows the first page. Refresh and
 * search both run behind a blocking panel and a loading animation whose finish callback does the
 * work and lifts the panel. The shown page runs from _previousPageIndex up to, but not including,
 * _pageIndex.
 */
using Zenlebex.Framework;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using System;

public class UIClassJoinList : UIObject
{
    #region Const

    /// <summary>
    /// Delay handed to the loading animation before its finish callback runs.
    /// </summary>
    private const float _animationDuration = 0.5f;

    #endregion

    #region Property

    public InfiniteListPopulator ItemPopulator;

    #endregion

    #region Field

    private System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> _guildList;
    /// <summary>
    /// Rebuilt on each search from all of _guildList, not just the shown page.
    /// </summary>
    private System.Collections.ArrayList _guildSearchList;
    /// <summary>
    /// Rows of the current page, rebuilt on every Refresh and handed to the populator.
    /// </summary>
    private System.Collections.ArrayList _guildArrayList;
    private OBDATEC.ClientPlugin.PlayerInfo _currentPlayer;
    private string _searchValue;
    /// <summary>
    /// Start (inclusive) and end (exclusive) of the shown window into _guildList.
    /// </summary>
    private int _previousPageIndex;
    private int _pageIndex;

    #endregion

    #region Protected Methods

    protected override void OnTurnOn()
    {
        Init();
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnGuildUpdateButtonClicked += OnUpdateButtonClicked;
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnGuildListUpdate += OnGuildListUpdate;
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnGuildManagePageSearchButtonClicked += OnSearchButtonClicked;
        // Requested after subscribing, so the reply reaches OnGuildListUpdate.
        _currentPlayer.SendRPCGuildAppliableRetrieve();
        base.OnTurnOn();
    }

    protected override void OnTurnOff()
    {
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnGuildUpdateButtonClicked -= OnUpdateButtonClicked;
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnGuildListUpdate -= OnGuildListUpdate;
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnGuildManagePageSearchButtonClicked -= OnSearchButtonClicked;
        base.OnTurnOff();
    }

    #endregion

    #region Private Methods

    private void Init()
    {
        if (_guildList == null)
        {
            _guildList = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();
        }
        // Read on every turn-on; ChangeGuildPage later sends its RPC through this player.
        _currentPlayer = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
        _pageIndex = 0;
        _previousPageIndex = 0;
    }

    private void OnGuildListUpdate(string guildList)
    {
        _guildList = OBDATEC.Protocol.ListOfDictCodec.Decode(guildList);
        if (_guildList != null)
        {
            // The window end becomes the count capped at 10. _previousPageIndex is not touched
            // here; it is 0 after Init or after ChangeGuildPage wraps around.
            _pageIndex = _guildList.Count < 10 ? _guildList.Count : 10;
        }
        // An empty reply clears the table instead of paging.
        if (string.IsNullOrEmpty(guildList))
        {
            if (ItemPopulator != null)
            {
                if (_guildArrayList == null)
                {
                    _guildArrayList = new System.Collections.ArrayList();
                }
                _guildArrayList.Clear();
                ItemPopulator.InitTableView(_guildArrayList);
            }
        }
        else
        {
            Refresh();
        }

    }

    private void OnSearchButtonClicked(string value)
    {
        _searchValue = value;
        Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);
        UIAnimationPlayer.Instance.SetFinishCallBack(UIAnimationPlayer.UIAnimationType.AnimationUI_Loading, SearchTargetClass);
        UIAnimationPlayer.Instance.SetDelatFinishTime(UIAnimationPlayer.UIAnimationType.AnimationUI_Loading, _animationDuration);
        UIAnimationPlayer.Instance.PlayAnimation(UIClassHelper.AnimationLoadingName, UIAnimationPlayer.UIAnimationType.AnimationUI_Loading);
    }

    private void SearchTargetClass()
    {
        if (_guildSearchList == null)
        {
            _guildSearchList = new System.Collections.ArrayList();
        }
        _guildSearchList.Clear();
        // Matching is a case-sensitive substring test on guild_name over the whole list; for
        // example, "dra" matches "Hydra" but not "Dragon".
        for (int i = 0; i < _guildList.Count; i++)
        {
            if (_guildList[i][UIClassHelper.guildName].ToString().Contains(_searchValue))
            {
                _guildSearchList.Add(_guildList[i]);
            }
        }
        // With no match, the table keeps what it showed before and only a message appears.
        if (_guildSearchList.Count == 0)
        {
            MessageManager.Instance.SendMessage(SystemMessageType.NotHaveTheClass);
        }
        else
        {
            ItemPopulator.InitTableView(_guildSearchList);
        }
        // The panel raised in OnSearchButtonClicked is lifted only here, once the animation
        // callback runs.
        Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
    }

    private void OnUpdateButtonClicked()
    {
        Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);
        UIAnimationPlayer.Instance.SetFinishCallBack(UIAnimationPlayer.UIAnimationType.AnimationUI_Loading, ChangeGuildPage);
        UIAnimationPlayer.Instance.SetDelatFinishTime(UIAnimationPlayer.UIAnimationType.AnimationUI_Loading, _animationDuration);
        UIAnimationPlayer.Instance.PlayAnimation(UIClassHelper.AnimationLoadingName, UIAnimationPlayer.UIAnimationType.AnimationUI_Loading);
    }

    /// <summary>
    /// With 23 entries the window moves from 0–10 to 10–20 and then 20–23. Once the shown window
    /// already ended at the list count, both indices go back to 0 and a new list is requested. Its
    /// reply then shows the first page.
    /// </summary>
    private void ChangeGuildPage()
    {
        _previousPageIndex = _pageIndex;
        // The window end moves ten forward, capped at the list count.
        _pageIndex = _pageIndex + 10 < _guildList.Count ? _pageIndex + 10 : _guildList.Count;
        if (_previousPageIndex == _guildList.Count)
        {
            _pageIndex = 0;
            _previousPageIndex = 0;
            _currentPlayer.SendRPCGuildAppliableRetrieve();
        }
        else
        {
            Refresh();
        }
        Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
    }

    private void Refresh()
    {
        if (ItemPopulator != null)
        {
            if (_guildArrayList == null)
            {
                _guildArrayList = new System.Collections.ArrayList();
            }
            _guildArrayList.Clear();
            // Only the window is copied and then sorted, so UIClassListComparer orders rows within
            // a page, while which guilds fall on a page follows the server's list order.
            for (int i = _previousPageIndex; i < _pageIndex; i++)
            {
                _guildArrayList.Add(_guildList[i]);
            }
            _guildArrayList.Sort(new UIClassListComparer());
            ItemPopulator.InitTableView(_guildArrayList);
        }
    }

    #endregion
}
