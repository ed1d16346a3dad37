/*
 * Lists other players as FriendData rows, found either nearby or by a server search on a name. In
 * Area mode, Refresh builds rows from every spawned object carrying a PlayerInfo other than the
 * owner and filters them locally. In Friend mode, a search calls SendRPCSeacch, and each answer
 * comes back through SearchCallBack. That handler adds the answer to _showList, or on null clears
 * the list and reports that the target is missing. OnTurnOn resets OwnerInfo.SearchCallBack and
 * subscribes, OnTurnOff and OnDestroy unsubscribe, and the populator's init-finished event drives
 * the empty-result message for area searches.
 */
using System;
using System.Collections;

using UnityEngine;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework;
using OBDATEC.Common;

namespace OBDATEC
{
    public class UIObjPlayerInfoList : UIObject
    {
        public InfiniteListPopulator ItemPopulator;
        public UIInput Input;
        public UIButton AreaButton;
        public UIButton FriendButton;
        private SearchType _stype;
        private ArrayList _showList;
        private bool _isNeedShowMessageIfIsEmpty;

        public void OnClickSearch()
        {
            // Area mode filters locally and at once. Friend mode clears the results and waits for
            // SearchCallBack, which shows its own message for a name not found.
            if (_stype == SearchType.Area)
            {
                _isNeedShowMessageIfIsEmpty = true;
                Refresh(Input.value);
            }
            else if (_stype == SearchType.Friend)
            {
                RefreshClean();

                BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SendRPCSeacch(Input.value);
            }
        }

        /// <summary>
        /// The Area button selects Friend (server search) mode and swaps which button is visible,
        /// so the button on show is always the one that selects the other mode.
        /// </summary>
        public void OnClickArea()
        {
            _isNeedShowMessageIfIsEmpty = false;

            _stype = SearchType.Friend;
            AreaButton.gameObject.SetActive(false);
            FriendButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// The Friend button selects Area mode, the mirror of OnClickArea.
        /// </summary>
        public void OnClickFriend()
        {
            _isNeedShowMessageIfIsEmpty = false;

            _stype = SearchType.Area;
            AreaButton.gameObject.SetActive(true);
            FriendButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// A found player is appended to _showList, not swapped in for it, so results build up
        /// until RefreshClean runs. OnClickSearch calls RefreshClean first, so each search starts
        /// from an empty list.
        /// </summary>
        public void SearchCallBack(FriendData data)
        {
            if (data != null)
            {
                _showList.Add(data);
                ItemPopulator.InitTableView(_showList);
            }
            else 
            {
                RefreshClean();
                MessageManager.Instance.SendMessage(SystemMessageType.CantFindTarget);
            }
        }

        public void RefreshSearch()
        {
            ItemPopulator.InitTableView(_showList);
        }

        /// <summary>
        /// Puts a fresh empty list in _showList and redraws the view with it.
        /// </summary>
        public void RefreshClean()
        {
            _showList = new ArrayList();
            RefreshSearch();
        }

        public void Refresh(string name)
        {
            ArrayList tlist = new ArrayList();
            // Walks the spawn container's dictionary and uses only its values.
            var go = UnitySpawnContainer.Instance.GameObjects;
            var di = go.GetEnumerator();
            while (di.MoveNext())
            {
                var it = di.Current.Value;
                if (it == null) continue;
                var name_ = it.GetComponent<PlayerInfoComponent>();
                // Skips null entries, objects without a PlayerInfoComponent or Info, and the
                // owner's own actor, matched by ActorInfoID.
                if (name_ == null || name_.Info == null || name_.Info.ActorInfoID == BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.ActorInfoID) continue;

                var playerInfo = name_.Info as PlayerInfo;
                if (playerInfo == null) continue;
                // Rows are snapshots built for display. IsOnline is always true, LastQuit is the
                // current local time from DateTime.ToBinary, and every row gets the same FlowIndex
                // from MainUIMediator.
                var newFriend = new FriendData();
                newFriend.Name = playerInfo.PlayerName;
                newFriend.Level = playerInfo.PlayerLevel;
                newFriend.LastQuit = DateTime.Now.ToBinary();
                newFriend.Career = playerInfo.PlayerClass;
                newFriend.IsOnline = true;
				newFriend.Flow = BasePlayerInfoMediator<MainUIMediator>.Instance.FlowIndex;
                newFriend.GuildName = playerInfo.GuildName;
				newFriend.Mood = playerInfo.Mood;
                // Only null skips the filter. An empty string also keeps every player, because
                // Contains("") is true. Matching is ordinal and case-sensitive.
                if (name != null)
                {
                    if (playerInfo.PlayerName.Contains(name))
                    {
                        tlist.Add(newFriend);
                    }
                }
                else
                {
                    tlist.Add(newFriend);
                }
            }
            _showList = tlist;

            ItemPopulator.InitTableView(tlist);
        }

        protected override void OnTurnOn()
        {
            // Assigning a no-op replaces every handler already on SearchCallBack. After the += in
            // SetEvent, this page's handler is the only real one.
            BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SearchCallBack = (data) => { };
            Refresh(null);
            SetEvent(true);
        }

        protected override void OnTurnOff()
        {
            SetEvent(false);
        }

        void OnDestroy()
        {
			// Unsubscribes again on destroy. Removing a handler that is not subscribed has no
			// effect on a C# delegate, so running this after OnTurnOff changes nothing.
			SetEvent(false);
        }

        private void SetEvent(bool isSet)
        {
            if (isSet)
            {
                ItemPopulator.InfiniteItemInitFinishedEvent += EndEvent;
                BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SearchCallBack += SearchCallBack;
                BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.RefreshSearch += RefreshSearch;
            }
            else
            {
                ItemPopulator.InfiniteItemInitFinishedEvent -= EndEvent;
                BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SearchCallBack -= SearchCallBack;
                BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.RefreshSearch -= RefreshSearch;
            }
        }

        private void EndEvent(bool isEnd)
        {
            ShowIfIsEmpty(isEnd);
        }

        /// <summary>
        /// The flag is set only by an Area search. An empty Friend-mode result relies on the
        /// message in SearchCallBack instead. The flag is cleared after each check.
        /// </summary>
        private void ShowIfIsEmpty(bool isEmpty)
        {
            if (_showList.Count == 0 && _isNeedShowMessageIfIsEmpty)
            {
                MessageManager.Instance.SendMessage(SystemMessageType.CantFindTarget);
            }
            _isNeedShowMessageIfIsEmpty = false;
        }
    }
}
