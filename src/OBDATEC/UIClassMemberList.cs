/*
 * Fills the class member list once the open tween finishes. OnTurnOn decodes the class data into
 * _guildData, which Refresh later reads, so turn-on has to come first. Refresh builds member
 * dictionaries from that data, sorts them with UIClassMemberComparer and hands the result to the
 * infinite list populator, which makes one cell per entry.
 */
using System.Collections;
using System.Collections.Generic;
using Protocol;
using Zenlebex.Framework.Logging;
using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// This class is attach to UIClassCellList.prefab
    /// </summary>
    public class UIClassMemberList : UIObject
    {
        public InfiniteListPopulator ItemPopulator;
        public UIScrollView ScrollView;

        private global::Protocol.GuildData _guildData;
        private ArrayList _playerDataList;

        private List<Dictionary<string, object>> _memberDictList;

        public override void OnTweenerForwardFinished()
        {
            Refresh();

            base.OnTweenerForwardFinished();
        }

        protected override void OnTurnOn()
        {
            // Decoded on every turn-on, so reopening the list picks up class data that changed
            // while it was closed.
            _guildData = global::Protocol.GuildData.Decode(MainUIMediator.Instance.PlayerGuildData);
            base.OnTurnOn();
        }

        protected override void OnTurnOff()
        {
            base.OnTurnOff();
        }

        private void OnDestroy()
        {
            base.OnTurnOff();
        }

        private void Refresh()
        {
            // Without a populator there is nothing to fill, so the refresh logs and stops before
            // any data work.
            if (ItemPopulator == null)
            {
                CommonLogger.Error("[UIClassMemberList.Refresh] ItemPopulator is null");
                return;
            }

            // The dictionary list stays in a field beside its sorted copy; only the sorted
            // ArrayList reaches the populator.
            _memberDictList = UIClassHelper.GetMemberDictList(_guildData, CurrentPlayer.PlayerName);
            _playerDataList = UIClassHelper.GetSortedMemberList(_memberDictList, new UIClassMemberComparer());

            ItemPopulator.InitTableView(_playerDataList);
        }

    }
}
