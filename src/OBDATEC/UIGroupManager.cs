/*
 * Owns the UIGroups on the same GameObject and switches between them by name, with a capped
 * history for going back. Open builds the name-to-group table, registers with the main UI mediator
 * and the state recorder, and turns the start group on. Change records the current group, then
 * ChangeWithoutRecord turns it off and turns the target on. Completion comes back through each
 * group's OnGroupReady delegate. The manager reassigns that delegate to clear handlers after a
 * switch, or adds to it to finish closing.
 */
using System;
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using UnityEngine;

namespace OBDATEC
{
    public class UIGroupManager : MonoBehaviour
    {
        public string Name = string.Empty;
        public Dictionary<string, UIGroup> Groups;
        public string StartGroup = string.Empty;
        public string EmptyGroup = string.Empty;
        public string ReturnGroup = string.Empty;
        public string NowGroup = string.Empty;
        public System.Action OnCloseFinishedCallback;

        public int MaxRecordCount = 10;


        private string _curGroup;
        private List<string> _prevGroups;
        private bool _isOpened;

        public bool IsOpened
        {
            get { return _isOpened; }
        }

        protected UIGroup CurrentGroup
        {
            get { return Groups[_curGroup]; }
        }

        public virtual void Open()
        {
            _prevGroups = new List<string>();
            // The table is rebuilt on every Open. When two groups share a GroupName, only the
            // first one found is kept.
            Groups = new Dictionary<string, UIGroup>();
            foreach(var group in GetComponents<UIGroup>())
            {
                if(!Groups.ContainsKey(group.GroupName))
                {
                    Groups.Add(group.GroupName, group);
                    group.Manager = this;
                }
            }
            BasePlayerInfoMediator<MainUIMediator>.Instance.GroupManager = this;
            UIStateRecorder.Instance.Add(new UIStateRecord(gameObject.name, Close));
            _curGroup = StartGroup;
            NowGroup = StartGroup;
            CurrentGroup.TurnOn(true);
            CurrentGroup.OnGroupReady += OnChangeFinished;
            _isOpened = true;
        }

        public virtual void Close()
        {
            // Groups stays null until Open runs, so calling Close before Open does nothing.
            if(Groups != null)
            {
                CurrentGroup.OnGroupReady += OnCloseFinished;
                CurrentGroup.TurnOn(false);
                UIStateRecorder.Instance.Remove(gameObject.name);
            }
        }

        public void ChangeToPrev()
        {
            var lastIndex = _prevGroups.Count - 1;
            if(lastIndex >= 0)
            {
                // The entry is removed only after switching. The switch itself adds no history, so
                // going back never grows the list.
                ChangeWithoutRecord(_prevGroups[lastIndex]);
                _prevGroups.RemoveAt(lastIndex);
            }
        }

        public void Change(string groupName)
        {
            if(!Groups.ContainsKey(groupName))
            {
                CommonLogger.Error("[UIGroupManager.Change] Cannot find group [" + groupName + "]");
                return;
            }
            // Selecting the current group again records nothing, but it still reaches
            // ChangeWithoutRecord, which resets that group's handlers.
            if(groupName != _curGroup)
            {
                _prevGroups.Add(_curGroup);
                // The oldest entry is dropped past the cap. With MaxRecordCount 10, the 11th entry
                // pushes out index 0.
                if(_prevGroups.Count > MaxRecordCount)
                {
                    _prevGroups.RemoveAt(0);
                }
            }
            ChangeWithoutRecord(groupName);
        }

        protected virtual void OnCloseFinished(UIGroup lastGroup)
        {
            // A null callback is replaced by a no-op so it can be invoked directly.
            OnCloseFinishedCallback = OnCloseFinishedCallback ?? (() => { });
            OnCloseFinishedCallback();
            CurrentGroup.OnGroupReady = _ => { };
            _isOpened = false;
        }

        private void ChangeWithoutRecord(string groupName)
        {
            if(!Groups.ContainsKey(groupName))
            {
                CommonLogger.Error("[UIGroupManager.ChangeWithoutRecord] Cannot find group [" + groupName + "]");
                return;
            }
            if(groupName != _curGroup)
            {
                CurrentGroup.TurnOn(false);
                _curGroup = groupName;
                NowGroup = groupName;
                CurrentGroup.TurnOn(true);
            }
            // Plain assignment replaces every handler on the target group, including an
            // OnCloseFinished added by Close.
            Groups[groupName].OnGroupReady = OnChangeFinished;
        }

        private void OnChangeFinished(UIGroup lastGroup)
        {
            // Clears all handlers on the group that reported, so each switch's handler runs only
            // once.
            lastGroup.OnGroupReady = _ => { };
        }
    }
}
