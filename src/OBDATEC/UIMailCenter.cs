/*
 * Runs the mail screen with a personal and an account tab. It asks the server for the chosen tab's
 * mail list and lets the player take attachments one mail at a time or up to ten at once. OnTurnOn
 * wires the tab buttons and subscribes to mediator events, then SendUpdateMailRequest clears the
 * view and sends the list request. The reply arrives in OnMailListUpdate, which fills three
 * index-aligned lists and builds the table. Take requests go out as RPCs, and the server's answer
 * returns through OnGetItemUpdate, which trims the lists, updates counts and calls SendFeedback;
 * _mailType must stay on the tab being shown, because every request and count update uses it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class UIMailCenter : UIObject
    {
        /// <summary>
        /// Key in the Constant table whose Value01 is sent as the end index of every mail list
        /// request.
        /// </summary>
        private const string _mailTotalCountKey = "MailTotalCount";
        private const string _backPackMaxAmountKey = "Baggagenumber";
        private const string _backPack = "BackPack";

        public InfiniteListPopulator ItemPopulator;

        public UIScrollBar ItemScrollBar;
        public UIButton PersonalButton;
        public UIButton AccountButton;
        public UILabel PersonalBtnLabel;
        public UILabel AccountBtnLabel;
        public UILabel GetItemsButtonText;
        public UILabel MailBoxEmptyMessage;
        public enum MailType
        {
            Personal = 0,
            Account = 1
        }
        
        /// <summary>取件種類-個人、團體</summary>
        private MailType _mailType;
        /// <summary>
        /// Decoded rows from the server, each holding a "mail_guid" entry; _mailGuidList and
        /// _mailDataList are kept at the same indices as this list, so a removal must be applied to
        /// all three.
        /// </summary>
        private List<Dictionary<string, object>> _mailList;
        /// <summary>郵件guid list</summary>
        private List<int> _mailGuidList;
        /// <summary>ListView顯示用</summary>
        private System.Collections.ArrayList _mailDataList;
        /// <summary>一次取得附件上限</summary>
        private int _mailEndIndex = 20;
        /// <summary>一次取得附件的位置</summary>
        private int _mailStartIndex = 0;
        /// <summary>目前顯示附件數量(小於10出現)</summary>
        private int _batchMaxAmount;
        /// <summary>是否正在取得批次</summary>
        private bool _isBatchGetItem;
        /// <summary>顯示取得附件的資訊</summary>
        #region UI相關函式
        #region Cache for feedback
        private int _cacheItemID = 0;
        /// <summary>
        /// Details of the last single take, filled from infos by OnMailTakeBtnClicked before the
        /// RPC, so SendFeedback can still show the reward when the server's answer arrives later.
        /// </summary>
        private string _cacheTitle = string.Empty;
        private string _cacheStack = string.Empty;
        private string _cacheMoneyType = string.Empty;

        #endregion
        /// <summary>
        /// With no mail (_batchMaxAmount 0) it only posts the empty-mailbox message; otherwise it
        /// opens a two-button confirmation showing the batch size, and the choice comes back in
        /// IsGetItemBatch.
        /// </summary>
        public void BatchGetItem()
        {
            if (_batchMaxAmount == 0)
            {
                MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.MailBoxIsEmpty);
                return;
            }
            Message2ButtonManager.Instance.Init("SYS000572", "1020", IsGetItemBatch, _batchMaxAmount.ToString());
        }

        /// <summary>
        /// Switching tabs records the new type first, so the request, the label refresh and later
        /// take RPCs all use the new tab.
        /// </summary>
        public void OnPersonalBtnClicked()
        {
            _mailType = MailType.Personal;
            SendUpdateMailRequest(_mailType);
        }

        public void OnAccountBtnClicked()
        {
            _mailType = MailType.Account;
            SendUpdateMailRequest(_mailType);
        }
        #endregion

        /// <summary>
        /// The button click lists are cleared before adding handlers, so turning the screen on
        /// again does not stack duplicate callbacks; the mediator and populator subscriptions here
        /// are undone in OnTurnOff and OnDestroy.
        /// </summary>
        protected override void OnTurnOn()
        {
            PersonalButton.onClick.Clear();
            PersonalButton.onClick.Add(new EventDelegate(OnPersonalBtnClicked));
            AccountButton.onClick.Clear();
            AccountButton.onClick.Add(new EventDelegate(OnAccountBtnClicked));

            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailListUpdate += OnMailListUpdate;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailRemoveUpdate += OnGetItemUpdate;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailTakeBtnClicked += OnMailTakeBtnClicked;
            ItemPopulator.InfiniteItemInitFinishedEvent += OnRefreshFinished;
            
            // The lists are created only on the first turn-on and then reused; OnMailListUpdate
            // and OnGetItemUpdate expect them to exist.
            if (_mailDataList == null)
            {
                _mailDataList = new System.Collections.ArrayList();
            }
            if (_mailGuidList == null)
            {
                _mailGuidList = new List<int>();
            }
            
            // Every opening starts on the personal tab and requests its list.
            _mailType = MailType.Personal;
            SendUpdateMailRequest(_mailType);
            base.OnTurnOn();
        }

        protected override void OnTurnOff()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailListUpdate -= OnMailListUpdate;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailRemoveUpdate -= OnGetItemUpdate;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailTakeBtnClicked -= OnMailTakeBtnClicked;
            ItemPopulator.InfiniteItemInitFinishedEvent -= OnRefreshFinished;

            base.OnTurnOff();
        }

        /// <summary>
        /// Called by the populator when it finishes building the table. When an animation is
        /// requested, input is blocked while the start tween plays, and the callback updates the
        /// scrollbars before unblocking, so the scrollbar size matches the new content.
        /// </summary>
        private void OnRefreshFinished(bool isPlayTweenAnimation)
        {
            if (isPlayTweenAnimation)
            {
                // Lock Panel for Scrollbar update section num then unlock
                Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.UIMailCenter, 50);
                ItemPopulator.PlayAnimation(TweenAnimationType.Start, () =>
                {
                    ItemPopulator.DraggablePanel.UpdateScrollbars(true);
                    Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.UIMailCenter);
                });
            }
        }

        /// <summary>
        /// Callback of the batch confirmation; declining does nothing. Accepting takes the guids of
        /// the first _batchMaxAmount rows, the top ten or fewer in display order, and sets
        /// _isBatchGetItem so SendFeedback reports the result as a batch.
        /// </summary>
        private void IsGetItemBatch(bool value)
        {
            if (value)
            {
                var guidBatchList = new List<long>();

                for (int i = 0; i < _batchMaxAmount; i++)
                {
                    // The guid is stored boxed as an int, so it is unboxed as int before being
                    // widened to long.
                    guidBatchList.Add((int)_mailList[i]["mail_guid"]);
                }

                _isBatchGetItem = true;
                CurrentPlayer.SendRPCGetMailItem(_mailType, guidBatchList.ToArray());
            }
        }

        /// <summary>
        /// Unsubscribes again in case the object is destroyed without OnTurnOff; removing a handler
        /// that is not attached leaves a C# event unchanged.
        /// </summary>
        private void OnDestroy()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailListUpdate -= OnMailListUpdate;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailRemoveUpdate -= OnGetItemUpdate;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailTakeBtnClicked -= OnMailTakeBtnClicked;
            ItemPopulator.InfiniteItemInitFinishedEvent -= OnRefreshFinished;
        }

        /// <summary>發送取得附件封包</summary>
        /// <param name="mailType"></param>
        private void SendUpdateMailRequest(MailType mailType)
        {
            // A missing constant logs an error and returns before the request or any reset, so the
            // screen keeps showing whatever it had.
            if (!BaseData<string, Constant>.Data.ContainsKey(_mailTotalCountKey))
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[UIMailCenter.SendUpdateMailRequest] Constant not contain key ["+ _mailTotalCountKey + "]");
                return;
            }

            // _mailStartIndex is not changed in this class, so each request asks for the list from
            // the start up to the constant's Value01.
            int mailStartIndex = _mailStartIndex;
            int mailEndIndex = BaseData<string, Constant>.Data[_mailTotalCountKey].Value01;

            CurrentPlayer.SendRPCGetMailList(mailType, mailStartIndex, mailEndIndex);
            // The view and data are cleared right after the request is sent and the button shows
            // 0, so the old tab's mail is not visible while the reply is pending.
            ResetScrollView(mailType);
            ResetMailData();
            RefreshLabel(mailType,0);
        }

        /// <summary>取的附件後，Table饋值歸零</summary>
        private void ResetMailData()
        {
            if (_mailList != null)
                _mailList.Clear();

            if (_mailGuidList != null)
                _mailGuidList.Clear();

            if (_mailDataList != null)
                _mailDataList.Clear();

            _batchMaxAmount = 0;
        }

        /// <summary>取得附件後，物件池內所有物件刪除，並移至左上角</summary>
        private void ResetScrollView(MailType mailType)
        {
            // The pool is emptied and every child of the table is destroyed; Unity's Destroy takes
            // effect at the end of the frame, so the child count read beforehand stays valid for
            // the loop.
            ItemPopulator.ItemsPool.Clear();
            Transform childTransform = ItemPopulator.Table.transform;
            int childCount = childTransform.childCount;

            for (int i = 0; i < childCount; i++)
            {
                var childObject = childTransform.GetChild(i);
                GameObject.Destroy(childObject.gameObject);
            }

            int mailCount = mailType == MailType.Personal ?
                CurrentPlayer.MailPersonalCount : CurrentPlayer.MailAccountCount;

            // With no mail of this type the bar size is set to 1, filling the scrollbar track.
            if (mailCount == 0)
            {
                ItemScrollBar.barSize = 1.0f;
            }
        }
       
        /// <summary>伺服器回傳附件</summary>
        /// <param name="mailListData"></param>
        private void OnMailListUpdate(string mailListData)
        {
            // The batch size is capped at 10: 14 mails give 10, 7 give 7, and 0 gives 0, which
            // makes BatchGetItem show the empty message.
            _mailList = ListOfDictCodec.Decode(mailListData);
            _batchMaxAmount = _mailList.Count >= 10 ? 10 : _mailList.Count;
            _mailDataList.Clear();
            _mailGuidList.Clear();

            for (int i = 0; i < _mailList.Count; i++)
            {
                _mailGuidList.Add((int)_mailList[i]["mail_guid"]);
                _mailDataList.Add(_mailList[i]);
            }
            GetItemsButtonText.text = string.Format(Localization.Get("681"), _batchMaxAmount);
            ItemPopulator.InitTableView(_mailDataList);
        }

        /// <summary>
        /// Called with the guids the server removed; an empty array means nothing could be taken
        /// and is reported as a full backpack.
        /// </summary>
        private void OnGetItemUpdate(long[] removeMailGuild)
        {
            if (removeMailGuild.Length == 0)
            {
                MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.BackPackFullPleaseCleanIt);
                return;
            }

            // Treats the removed guids as one contiguous run starting at the first one: with guids
            // [5, 8, 9, 12] and [8, 9] removed, indexStart is 1 and indices 1 and 2 go, leaving
            // [5, 12] in all three lists.
            int indexStart = _mailGuidList.IndexOf((int)removeMailGuild[0]);
            // The batch size before removal is kept so SendFeedback can compare how many mails
            // were taken with how many were asked for.
            int preRemove = _batchMaxAmount;
            _mailList.RemoveRange(indexStart, removeMailGuild.Length);
            _mailGuidList.RemoveRange(indexStart, removeMailGuild.Length);
            _mailDataList.RemoveRange(indexStart, removeMailGuild.Length);
            _batchMaxAmount = _mailList.Count >= 10 ? 10 : _mailList.Count;

            // Passes the removed count to the player's mail counter for the current tab before
            // RefreshLabel reads the counts back for the labels.
            CurrentPlayer.SetMailCountByMailType(_mailType, removeMailGuild.Length);
            //Display feadback info  
            SendFeedback(removeMailGuild.Length, preRemove);
            RefreshLabel(_mailType, _batchMaxAmount);

            // Rebuilds the table from the trimmed data list rather than from a new server list.
            ItemPopulator.InitTableView(_mailDataList, _mailDataList.Count - 1, 0, "RepositionListNotUseTableReposition");
        }

        /// <summary>
        /// infos is read as title, stack and money type at indices 0 to 2; they are cached because
        /// the result arrives later through OnGetItemUpdate.
        /// </summary>
        private void OnMailTakeBtnClicked(long[] guid, string[] infos, int itemID, int selectIndex)
        {
            _cacheItemID = itemID;
            _cacheTitle = infos[0];
            _cacheStack = infos[1];
            _cacheMoneyType = infos[2];
            CurrentPlayer.SendRPCGetMailItem(_mailType, guid);
        }

        /// <summary>
        /// removeLength is how many mails the server emptied and mailGetAmountOnce the batch size
        /// before removal. A single take shows a reward animation and a batch posts a count
        /// message, and every path clears _isBatchGetItem.
        /// </summary>
        private void SendFeedback(int removeLength, int mailGetAmountOnce)
        {
            System.Action resetGetBatchSign = () => { _isBatchGetItem = false; };

            if (!_isBatchGetItem)
            {
                // Single Item
                if (ItemDataUtility.IsItem(_cacheItemID))
                {
                    // Item rewards animate with the cached item ID and the stack text parsed as an
                    // int.
                    AnimationSpecialGet.ShowAnimation(AnimationSpecialGet.RewardType.Item, _cacheItemID, int.Parse(_cacheStack), null);
                    resetGetBatchSign();
                    return;
                }
                else
                {
                    // check CoinType
                    if (!UIAccumulateBaseHelper.IsContainKey(UIAccumulateBaseHelper.CheckType.KeyToCoinTypeIndex, _cacheMoneyType))
                    {
                        Zenlebex.Framework.Logging.CommonLogger.Error("[UIMailCenter.SendFeedback] UIAccumulateBaseHelper.CheckType.KeyToCoinTypeIndex data not contain key [" + _cacheMoneyType + "]");
                        resetGetBatchSign();
                        return;
                    }

                    int coinIndex = UIAccumulateBaseHelper.GetCoinIndex(_cacheMoneyType);
                    // A failure while parsing the stack or showing the animation is logged rather
                    // than thrown, so OnGetItemUpdate can still refresh the labels and table.
                    try
                    {
                        var rewardType = (AnimationSpecialGet.RewardType)coinIndex;
                        AnimationSpecialGet.ShowAnimation(rewardType, -1, int.Parse(_cacheStack), null);
                    }
                    catch (System.Exception e)
                    {
                        Zenlebex.Framework.Logging.CommonLogger.Error("[UIMailCenter.SendFeedback] Occur exception ["+e.Message+"]");
                        Zenlebex.Framework.Logging.CommonLogger.Error("[UIMailCenter.SendFeedback] AnimationSpecialGet.RewardType not contain index [" + coinIndex + "]");
                    }
                    
                    resetGetBatchSign();
                    return;
                }
            }
            else
            {
                // Asking for 10 and having 10 removed posts GetMailItem with 10; having only 6
                // removed posts the partial message with 6.
                if (removeLength == mailGetAmountOnce || !_isBatchGetItem)
                {
                    MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.GetMailItem, removeLength);
                    resetGetBatchSign();
                }
                else
                {
                    // One Item of Mail was full of backpack
                    MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.BackPackFullOnlyGetSomeItem, removeLength);
                    resetGetBatchSign();

                }
            }
        }

        /// <summary>
        /// The button shows the given amount; mailType == 0 picks the personal count, and the
        /// empty-mailbox text is cleared whenever that count is above zero. Both tab labels always
        /// show their own counts.
        /// </summary>
        private void RefreshLabel(MailType mailType, int mailGetAmountOnce)
        {
            GetItemsButtonText.text = string.Format(Localization.Get("681"), mailGetAmountOnce);
            MailBoxEmptyMessage.text = (mailType == 0 ? CurrentPlayer.MailPersonalCount : CurrentPlayer.MailAccountCount) > 0 ? "" : Localization.Get("SYS000559");

            PersonalBtnLabel.text = Localization.Get("913") + "(" + CurrentPlayer.MailPersonalCount.ToString() + ")";
            AccountBtnLabel.text = Localization.Get("914") + "(" + CurrentPlayer.MailAccountCount.ToString() + ")";
        }

    }
}
