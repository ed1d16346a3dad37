/*
 * A friend-list cell: Init subscribes to the owner's mood-search event, fills its labels from a
 * FriendData and then requests that player's mood by name. OnDestroy unsubscribes. The detail
 * button downloads the player's ID card and is disarmed until half a second after the download
 * completes.
 */
using UnityEngine;
using System;
using Zenlebex.Framework;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class PlayerCellBehavior : InfiniteItemBehavior
    {
        public UILabel PlayerName;

        public UILabel Mood;

        public UILabel IsOnLine;

        public UILabel LV;

        public UILabel Flow;

        public UISprite ClassSprite;

        public UIButton ButtonDetail;

        private bool _isDonwloadCard;

        public override void Init(object data)
        {
            // Subscribed before the request is sent so the reply can't be missed.
            BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SearchGetMood += OnReceiveCharacterData;

            Refresh(data as FriendData);

            BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SendRPCGetMood(PlayerName.text);
        }

        void OnDestroy()
        {
            BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SearchGetMood -= OnReceiveCharacterData;
        }

        private void Refresh(FriendData instance)
        {
            if (instance == null)
            {
                Debug.Log("[PlayerCellBehavior.Refresh] FriendData instance is null");
                return;
            }

            PlayerName.text = instance == null ? string.Empty : instance.Name;

            Mood.text = instance == null ? string.Empty : instance.Mood;

            LV.text = instance == null ? string.Empty : string.Format("Lv. {0}", instance.Level);

            // Career 1 selects one class sprite; any other value selects the other.
            ClassSprite.spriteName = instance.Career == 1 ? "mainUI_baitie_01" : "mainUI_hamo_01";

            IsOnLine.text = instance == null ? string.Empty : instance.IsOnline ? "Online" : "Offline";

            IsOnLine.color = instance == null ? IsOnLine.color : instance.IsOnline ? Color.green : Color.gray;

            // Flow text is shown only for online players; offline players get an empty string.
            Flow.text = instance == null ? string.Empty : instance.IsOnline ? string.Format("{0}.{1}", Localization.Get("333"), instance.Flow) : string.Empty;

            // Cleared first so the button has a single handler.
            ButtonDetail.onClick.Clear();

            ButtonDetail.onClick.Add(new EventDelegate(DonwloadIDCard));
        }

        private void OnReceiveCharacterData(FriendData friendData)
        {
            // Every subscribed cell receives each reply. The reply is therefore matched against
            // this cell's displayed name, and only the matching cell updates its mood.
            if (friendData != null)
            {
                var uName = friendData.Name;
                var uMood = friendData.Mood;

                if (this.PlayerName.text == uName)
                {
                    this.Mood.text = uMood;
                }
            }
        }

        private void DonwloadIDCard()
        {
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.UICharacterInfo, 50);

            // Removing the handler stops repeat taps from starting a second download.
            ButtonDetail.onClick.Clear();

            // Downloads only when a current player is known, no download is running, and the name
            // isn't the player's own.
            if (MainPlayerInfoComponent.Current != null &&
                !_isDonwloadCard &&
                PlayerName.text != MainPlayerInfoComponent.Current.PlayerInfo.PlayerName)
            {
                _isDonwloadCard = true;

                StartCoroutine(UICharacterInfo.Download(PlayerName.text, 
                                            this,
                                            new Action(delegate ()
                {
                    // After the download's callback, waits 0.5 s before rearming the button and
                    // clearing the flag.
                    StartCoroutine(FpsChecker.WaitTimeThenExecute(this,
                                                time: 0.5f,
                                                callback: new Action(delegate()
                    {
                        ButtonDetail.onClick.Add(new EventDelegate(DonwloadIDCard));

                        _isDonwloadCard = false;
                    })));
                })));
            }
        }
    }
}
