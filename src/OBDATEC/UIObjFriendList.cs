/*
 * Shows the player's friend list or blacklist in an InfiniteListPopulator, filtered by the text in
 * MyInput. Turning on points _myList at the friend list and fills the view once the opening tween
 * finishes. The two page buttons swap _myList and _pageType and ask OwnerInfo for the lists again.
 * OnFriend, raised by MainUIMediator, re-reads the list for the current page and filters it again.
 * Only a search sets _isNeedShowMessageIfIsEmpty, so the "cannot find target" message follows an
 * empty search result and never a page switch.
 */
using System;
using System.Collections;

using UnityEngine;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework;
using OBDATEC.Common;

namespace OBDATEC
{
    public class UIObjFriendList : UIObject
    {
        public enum CurrentPageType
        {
            Friend,
            BlackList
        }

        public InfiniteListPopulator ItemPopulator;
        public UIInput MyInput;
        public UIButton FriendBtn;
        public UIButton BlackBtn;
        public UILabel Inputlabel;
        public UILabel Label;
        /// <summary>
        /// _myList is the unfiltered source for the current page. _showList is what Refresh last
        /// handed to the populator, and it is what ShowIfIsEmpty counts.
        /// </summary>
        private ArrayList _myList;
        private ArrayList _showList;
        private CurrentPageType _pageType;
        /// <summary>
        /// True only from a search click until the next init-finished event from the populator, or
        /// until a page button clears it.
        /// </summary>
        private bool _isNeedShowMessageIfIsEmpty;

        /// <summary>
        /// Switches to the blacklist page: _myList becomes MyBlcakList, FriendBtn is hidden and
        /// BlackBtn is shown. The view is not filtered here; that waits for OnFriend.
        /// </summary>
        public void OnClickFriend()
        {
            _isNeedShowMessageIfIsEmpty = false;

            _myList = BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.MyBlcakList;
            _pageType = CurrentPageType.BlackList;
            FriendBtn.gameObject.SetActive(false);
            BlackBtn.gameObject.SetActive(true);
            BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SendGetAllFriendList();
        }

        /// <summary>
        /// Switches to the friend page, mirroring OnClickFriend with the lists and buttons the
        /// other way round.
        /// </summary>
        public void OnClickBlack()
        {
            _isNeedShowMessageIfIsEmpty = false;

            _myList = BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.MyFriendList;
            _pageType = CurrentPageType.Friend;
            FriendBtn.gameObject.SetActive(true);
            BlackBtn.gameObject.SetActive(false);
            BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SendGetAllFriendList();
        }

        public void OnClickSearch()
        {
            _isNeedShowMessageIfIsEmpty = true;

            BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SendGetAllFriendList();
            // Filters the cached list at once with the input text. When OnFriend fires later, the
            // list is filtered again with the same input.
            Refresh(MyInput.value);
        }

        /// <summary>
        /// Sends the label text through SendRPCEdit only when it is non-empty, then clears the
        /// label so the same text is not sent a second time.
        /// </summary>
        public void OnEdit()
        {
            if (Inputlabel.text.Length > 0)
            {
                BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SendRPCEdit(Inputlabel.text);
                Inputlabel.text = string.Empty;
            }
        }

        /// <summary>
        /// Builds a new list instead of editing _showList. A null or empty filter keeps every
        /// entry, and so does an entry whose Name is null. Otherwise Contains is an ordinal,
        /// case-sensitive substring test: filter "an" keeps "Dan" but not "ANNA". Each element is
        /// read with "as FriendData", so any other element type gives null and throws on .Name.
        /// </summary>
        public void Refresh(string name)
        {
            ArrayList tlist = new ArrayList();
            for (int i = 0; i < _myList.Count; i++)
            {
                var it = (_myList[i] as FriendData).Name;

                if (it != null && name != null && name != string.Empty)
                {
                    if (it.Contains(name))
                    {
                        tlist.Add(_myList[i]);
                    }
                }
                else
                {
                    tlist.Add(_myList[i]);
                }
            }
            // Assigned before InitTableView because ShowIfIsEmpty, which is hooked to the
            // populator's init-finished event, reads _showList.
            _showList = tlist;

            ItemPopulator.InitTableView(tlist);
        }

        protected override void OnTurnOn()
        {
            _myList = BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.MyFriendList;
            _pageType = CurrentPageType.Friend;

            // The first fill waits until the opening tween has finished.
            _tweener.onFinished.Add(new EventDelegate(() =>
            {
                Refresh(null);
            }));

            // The edit label shows the owner's mood, or a localized default when the mood is
            // empty.
            if (BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.Mood.Length > 0) 
			{
				Inputlabel.text = BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.Mood;
			}
			else
			{
				Inputlabel.text = Localization.Get("625");
			}
            Label.text = Localization.Get("577");
            _isNeedShowMessageIfIsEmpty = false;

            // These subscriptions are undone in OnTurnOff. The two calls must stay paired so that
            // handlers do not pile up on the mediator and the populator.
            SetEvent(true);
        }

        protected override void OnTurnOff()
        {
            SetEvent(false);
        }

        void OnDestroy()
        {
        }

        private void SetEvent(bool isSet)
        {
            if (isSet)
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnFriend += OnFriend;
                ItemPopulator.InfiniteItemInitFinishedEvent += ShowIfIsEmpty;
            }
            else
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnFriend -= OnFriend;
                ItemPopulator.InfiniteItemInitFinishedEvent -= ShowIfIsEmpty;
            }
        }

        private void InfiniteItemEndEvent(bool isEnd)
        {
        }

        private void ShowIfIsEmpty(bool isEmpty)
        {
            if (_showList.Count == 0 && _isNeedShowMessageIfIsEmpty)
            {
                MessageManager.Instance.SendMessage(SystemMessageType.CantFindTarget);
            }
            // Cleared whatever the result, so one search gives at most one message.
            _isNeedShowMessageIfIsEmpty = false;
        }

        private void OnFriend()
        {
            // Re-fetches the list reference from OwnerInfo for the current page instead of reusing
            // _myList, then filters it with the current input.
            if (_pageType == CurrentPageType.Friend)
            {
                _myList = BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.MyFriendList;
                _pageType = CurrentPageType.Friend;
            }
            else if (_pageType == CurrentPageType.BlackList)
            {
                _myList = BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.MyBlcakList;
                _pageType = CurrentPageType.BlackList;
            }

            Refresh(MyInput.value);
        }
    }
}
