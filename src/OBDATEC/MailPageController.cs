/*
 * Drives the mail page. The Instance getter returns either the loaded page or a placeholder
 * component; calling Init on the placeholder loads the page prefab asynchronously, and the load
 * callback makes the loaded component the instance, calls its Init and destroys the placeholder.
 * Opening the loaded instance plays the show tween, hides the main UI, subscribes to the
 * mediator's mail events and requests the personal mail list, while CloseUI plays the hide tween
 * and then unsubscribes. Server replies arrive in OnMailListUpdate, which fills three parallel
 * lists, and in OnGetItemUpdate, which removes taken mails from all three at the same index. A
 * take either caches the clicked row's reward data or sends up to ten guids at once, and
 * _isBatchGetItem decides which feedback SendFeedback shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.WB;
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class MailPageController : MonoBehaviour
    {
        // Singleton
        #region Public
        public static MailPageController Instance
        {
            // Until the prefab has loaded, this lazily creates a placeholder controller on a new
            // GameObject and re-activates it on every access, so callers can call Init on the
            // result either way.
            get {
                if (MailPageController._instance != null)
                {
                    return MailPageController._instance;
                }
                
                if (MailPageController._dummyInstance == null)
                {
                    GameObject holder = new GameObject("MailPage_dummyInstance");
                    MailPageController._dummyInstance = holder.AddComponent<MailPageController>();
                }
                MailPageController._dummyInstance.gameObject.SetActive(true);
                return MailPageController._dummyInstance;
            }
        }
        #endregion
        /// <summary>
        /// Set only by InitMailPageCallback; while it is null, any Init call goes down the
        /// prefab-loading path.
        /// </summary>
        static MailPageController _instance = null;
        static MailPageController _dummyInstance = null;

        // Unity
        #region Private

        private void InitMailPageCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            // Init turned this LoadUI blocker on before the load, so it is turned off here whether
            // or not the prefab arrived.
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.LoadUI);

            if (downloadedGameObject != null)
            {
                // The loaded controller is assigned as the singleton before its Init runs, so that
                // Init takes the open branch instead of loading again; the placeholder is
                // destroyed afterwards.
                MailPageController._instance = downloadedGameObject.GetComponent <MailPageController>();
                MailPageController._instance.Init();

                Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(MailPageController._dummyInstance.gameObject, false);
            }
            else
            {
                Debug.LogError("[ItemList.InitItemListCallback] downloadedGameObject is null.");
            }
        }
        #endregion

        #region Serialized variable
        [SerializeField]
        private PlayTweenController _tweenController;
        [SerializeField]
        private InfiniteListPopulator itemPopulator;
        [SerializeField]
        private UIScrollBar itemScrollBar;
        [SerializeField]
        private UIButton personalButton;
        [SerializeField]
        private UIButton accountButton;
        [SerializeField]
        private UILabel personalBtnLabel;
        [SerializeField]
        private UILabel accountBtnLabel;
        [SerializeField]
        private UILabel getItemsButtonText;
        [SerializeField]
        private UILabel mailBoxEmptyMessage;
        #endregion

        #region Normal variable
        // static
        private const string _mailTotalCountKey = "MailTotalCount";
        private const string _backPackMaxAmountKey = "Baggagenumber";
        private const string _backPack = "BackPack";

        // private
        private int _mailStartIndex = 0;
        private int _mailEndIndex = 20;
        private UIMailCenter.MailType _mailType;

        /// <summary>
        /// Filled by OnMailTakeBtnClicked from the row whose button was pressed, and read by
        /// SendFeedback when the server confirms a single take.
        /// </summary>
        private int _cacheItemID = 0;
        private int _cacheSelectIndex = 0;
        private string _cacheTitle = string.Empty; 
        private string _cacheStack = string.Empty;
        private string _cacheMoneyType = string.Empty;

        /// <summary>
        /// _mailList, _mailGuidList and _mailDataList hold the same mails in the same order: the
        /// decoded dictionaries, their guids, and the rows the populator renders. Any removal has
        /// to hit the same range in all three.
        /// </summary>
        private List<Dictionary<string, object>> _mailList;
        private List<int> _mailGuidList;
        private ArrayList _mailDataList;

        /// <summary>
        /// Fetched lazily from MainPlayerInfoComponent in Start, SendUpdateMailRequest and
        /// IsGetItemBatch; the other handlers expect it to be set already.
        /// </summary>
        private PlayerInfo _currentPlayerInfo = null;
        private bool _isOpen = false;
        /// <summary>
        /// The number of mails one batch take requests, capped at 10. For example, 23 mails give 10
        /// and 4 mails give 4. A value of 0 means there is nothing to take.
        /// </summary>
        private int _batchMaxAmount = 0;
        /// <summary>
        /// Set when a batch RPC is sent and cleared by SendFeedback, so the next reply is reported
        /// as a batch.
        /// </summary>
        private bool _isBatchGetItem = false;
        #endregion

        // Method
        #region Public
        public void Init()
        {
            // A null singleton means this is the placeholder: block input and load the mail page
            // prefab under "UI Root", with InitMailPageCallback receiving the result.
            if (MailPageController._instance == null)
            {
                Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.LoadUI, 50);
                StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, InitMailPageCallback,
                                                                                      "ResourcesAB/CommonUINew/MailPage",
                                                                                      "UI Root", true));
            }
            else
            {
                this._isOpen = true;

                this.gameObject.SetActive(true);

                // Gives the opening tween an empty finish handler in place of the one CloseUI
                // installs, which would run TurnOff and hide the page.
                this._tweenController.SetOnFinishedEvent(() => { });
                this._tweenController.PlayTweeners(true);

                TurnOn();
            }
        }

        public void CloseUI()
        {
            this._isOpen = false;

            // Unsubscribing and deactivation wait for the hide tween to finish, so the page stays
            // active while it animates out.
            this._tweenController.SetOnFinishedEvent(() =>
            {
                TurnOff();
                this.gameObject.SetActive(false);
            });
            this._tweenController.PlayTweeners(false);
        }

        public void BatchGetItem()
        {
            // Zero before the list has arrived, after a reset, or when the box is empty; in those
            // cases the user gets the empty-mailbox message instead of a confirmation.
            if ( this._batchMaxAmount == 0 )
            {
                MessageManager.Instance.SendMessage(SystemMessageType.MailBoxIsEmpty);
            }
            else
            {
                // Shows a two-button confirmation with the batch size passed as text;
                // IsGetItemBatch receives the choice.
                Message2ButtonManager.Instance.Init("SYS000572", "1020", IsGetItemBatch,
                                                   this._batchMaxAmount.ToString());
            }
        }

        /// <summary>
        /// On confirm, takes the first _batchMaxAmount mails in list order and sends their guids in
        /// one RPC; a cancel does nothing. The index stays in range because _batchMaxAmount never
        /// exceeds _mailList.Count.
        /// </summary>
        void IsGetItemBatch(bool value)
        {
            if (value == true)
            {
                List<long> removeMailGuids = new List<long>();
                for (int i = 0; i < _batchMaxAmount; i++)
                {
                    removeMailGuids.Add((int)_mailList[i]["mail_guid"]);
                }
                // Raised before the RPC so the reply in OnGetItemUpdate is routed to the batch
                // branch of SendFeedback.
                this._isBatchGetItem = true;

                if (this._currentPlayerInfo == null)
                {
                    this._currentPlayerInfo = MainPlayerInfoComponent.Current.Info as ClientPlugin.PlayerInfo;
                }
                this._currentPlayerInfo.SendRPCGetMailItem(this._mailType, removeMailGuids.ToArray());
            }
        }

        public void OnPersonalBtnClicked()
        {
            // The type is stored before the request because later replies and label refreshes read
            // _mailType.
            this._mailType = UIMailCenter.MailType.Personal;
            SendUpdateMailRequest(this._mailType);
        }

        public void OnAccountBtnClicked()
        {
            this._mailType = UIMailCenter.MailType.Account;
            SendUpdateMailRequest(this._mailType);
        }
        #endregion
        #region Private
        private void Start()
        {
            // Only the loaded page caches the player info at start; the placeholder skips it.
            if (MailPageController._instance != null)
            {
                this._currentPlayerInfo =
                MainPlayerInfoComponent.Current.Info as ClientPlugin.PlayerInfo;
            }
        }

        private void OnDestroy()
        {
            // The placeholder never subscribes, so only a non-placeholder instance unsubscribes on
            // destruction, and only once a loaded instance exists.
            if (MailPageController._instance != null 
                && this != MailPageController._dummyInstance)
            {
                TurnOff();
            }
        }

        private void OnUIVisiable(int type, bool isVisible,string callerName)
        {
            
        }

        /// <summary>
        /// Hides the main UI, creates the list containers on first use, subscribes the mail
        /// handlers and requests the personal list. Every call adds the handlers again, so each
        /// TurnOn has to be matched by one TurnOff.
        /// </summary>
        private void TurnOn()
        {
            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UIEventType.MAIN, false,"[MailPageController.TurnOn]");

            // These two lists are created here because OnMailListUpdate clears and refills them.
            // _mailList is instead replaced on every decode.
            if (this._mailDataList == null)
            {
                this._mailDataList = new ArrayList();
            }
            
            if (this._mailGuidList == null)
            {
                this._mailGuidList = new List<int>();
            }

            Singleton<UserInputManager>.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);

            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailListUpdate += OnMailListUpdate;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailRemoveUpdate += OnGetItemUpdate;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailTakeBtnClicked += OnMailTakeBtnClicked;

            if (this.itemPopulator != null)
            {
                this.itemPopulator.InfiniteItemInitFinishedEvent += OnRefreshFinished;
            }

            // Every opening starts on the personal tab.
            this._mailType = UIMailCenter.MailType.Personal;
            SendUpdateMailRequest(this._mailType);
        }

        /// <summary>
        /// Undoes TurnOn in reverse: drops the mediator, populator and visibility handlers, then
        /// shows the main UI again.
        /// </summary>
        private void TurnOff()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailListUpdate -= OnMailListUpdate;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailRemoveUpdate -= OnGetItemUpdate;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMailTakeBtnClicked -= OnMailTakeBtnClicked;

            if (this.itemPopulator != null)
            {
                this.itemPopulator.InfiniteItemInitFinishedEvent -= OnRefreshFinished;
            }

            Singleton<UserInputManager>.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UIEventType.MAIN, true,"[MailPageController.TurnOff]");
        }

        /// <summary>
        /// When the populator asks for animation, input is blocked during the start tween; the
        /// scrollbars are updated and input is released only in the tween's completion callback.
        /// </summary>
        private void OnRefreshFinished(bool isPlayTweenAnimation)
        {
            if (isPlayTweenAnimation == true)
            {
                Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.UIMailCenter, 50);
                this.itemPopulator.PlayAnimation(TweenAnimationType.Start, () =>
                {
                    this.itemPopulator.DraggablePanel.UpdateScrollbars(true);
                    Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.UIMailCenter);
                });
            }
        }

        /// <summary>
        /// Decodes the server's list, recomputes the batch size, rebuilds the guid and row lists in
        /// the same order, updates the take-all button text and hands the rows to the populator.
        /// Each entry's "mail_guid" must be a boxed int, or the cast throws.
        /// </summary>
        private void OnMailListUpdate(string mailListData)
        {
            this._mailList = ListOfDictCodec.Decode(mailListData);
            this._batchMaxAmount = this._mailList.Count >= 10 ? 10 : this._mailList.Count;
            this._mailDataList.Clear();
            this._mailGuidList.Clear();
            for (int i = 0; i < _mailList.Count; i++)
            {
                this._mailGuidList.Add((int)_mailList[i]["mail_guid"]);
                this._mailDataList.Add(_mailList[i]);
            }
            this.getItemsButtonText.text = string.Format(Localization.Get("681"), this._batchMaxAmount);
            itemPopulator.InitTableView(this._mailDataList);
        }

        private void OnGetItemUpdate(long[] removeMailGuild)
        {
            // An empty array means the server took nothing, which is reported as a full backpack.
            if ( removeMailGuild.Length == 0 )
            {
                MessageManager.Instance.SendMessage(SystemMessageType.BackPackFullPleaseCleanIt);
            }
            else
            {
                // Treats the returned guids as one contiguous run starting where the first guid
                // sits. For example, guids [5,8,9,12] with [8,9] returned give index 1; two
                // entries are removed, leaving [5,12].
                int tableIndex = this._mailGuidList.IndexOf((int)removeMailGuild[0]);
                // The batch size is saved before it is recomputed, so SendFeedback can compare
                // what was removed with what was requested.
                int getAmountOnce = this._batchMaxAmount;
                this._mailList.RemoveRange(tableIndex, removeMailGuild.Length);
                this._mailGuidList.RemoveRange(tableIndex, removeMailGuild.Length);
                this._mailDataList.RemoveRange(tableIndex, removeMailGuild.Length);
                this._batchMaxAmount = this._mailList.Count >= 10 ? 10 : this._mailList.Count;
                // Passes the removed count for the current type to the player info; RefreshLabel
                // then reads MailPersonalCount and MailAccountCount from it.
                this._currentPlayerInfo.SetMailCountByMailType(this._mailType, removeMailGuild.Length);

                SendFeedback(removeMailGuild.Length, getAmountOnce);
                
                RefreshLabel(this._mailType, this._batchMaxAmount);
                // Rebuilds the list from the trimmed rows, passing one less than the last cached
                // selection index and a reposition mode.
                itemPopulator.InitTableView(this._mailDataList, this._cacheSelectIndex - 1, 0, "RepositionListNotUseTableReposition");
            }
        }

        /// <summary>
        /// Caches the row's item id, selected index and infos[0..2] (title, stack, money type) for
        /// SendFeedback, which needs at least three entries in infos, then requests the given
        /// guids. The batch flag is left alone.
        /// </summary>
        private void OnMailTakeBtnClicked(long[] guid, string[] infos, int itemID, int selectIndex)
        {
            this._cacheItemID = itemID;
            this._cacheSelectIndex = selectIndex;
            this._cacheTitle = infos[0];
            this._cacheStack = infos[1];
            this._cacheMoneyType = infos[2];
            this._currentPlayerInfo.SendRPCGetMailItem(this._mailType, guid);
        }
        #endregion

        /// <summary>
        /// Aborts with a log if the Constant table lacks MailTotalCount. Otherwise it requests
        /// mails from _mailStartIndex with that entry's Value01 as the count, then clears the view
        /// and data and shows a count of 0 until OnMailListUpdate refills the page.
        /// </summary>
        private void SendUpdateMailRequest(UIMailCenter.MailType mailType)
        {
            if (BaseData<string, Constant>.Data.ContainsKey(MailPageController._mailTotalCountKey) == false)
            {
                CommonLogger.Error("[UIMailCenter.SendUpdateMailRequest] Constant not contain key [MailTotalCount]");
                return;
            }

            if (this._currentPlayerInfo == null)
            {
                this._currentPlayerInfo = MainPlayerInfoComponent.Current.Info as ClientPlugin.PlayerInfo;
            }
            this._currentPlayerInfo.SendRPCGetMailList(mailType, this._mailStartIndex, BaseData<string, Constant>.Data[MailPageController._mailTotalCountKey].Value01);

            ResetScrollView(mailType);
            ResetMailData();
            RefreshLabel(mailType, 0);
        }

        /// <summary>
        /// Empties the lists without replacing them; containers that have never been created are
        /// skipped.
        /// </summary>
        private void ResetMailData()
        {
            if (this._mailList != null)
            {
                this._mailList.Clear();
            }
            if (this._mailGuidList != null)
            {
                this._mailGuidList.Clear();
            }
            if (this._mailDataList != null)
            {
                this._mailDataList.Clear();
            }
            this._batchMaxAmount = 0;
        }

        private void ResetScrollView(UIMailCenter.MailType mailType)
        {
            // Unity defers Destroy until the end of the frame, so childCount stays stable while
            // this loop walks the children by index.
            itemPopulator.ItemsPool.Clear();

            Transform grid = itemPopulator.Table.transform;
            for (int i = 0; i < grid.childCount; i++)
            {
                Destroy(grid.GetChild(i).gameObject);
            }

            // With no mail of the shown type, the scrollbar is set to full size.
            if ( ((mailType == UIMailCenter.MailType.Personal) ? this._currentPlayerInfo.MailPersonalCount : this._currentPlayerInfo.MailAccountCount) == 0)
            {
                itemScrollBar.barSize = 1f;
            }
        }
       
        /// <summary>
        /// For a single take, an item id plays the item reward animation with the cached stack.
        /// Otherwise the money type is mapped to a coin index and cast to a reward type; an unknown
        /// key is logged, and exceptions from the cast path are logged. For a batch, a full take
        /// shows GetMailItem, and a partial one shows BackPackFullOnlyGetSomeItem; for example, 6
        /// removed of 10 requested gives the partial message with 6. Every branch clears the batch
        /// flag through action.
        /// </summary>
        private void SendFeedback(int removeLength, int mailGetAmountOnce)
        {
            Action action = () =>
            {
                this._isBatchGetItem = false;
            };
            if (this._isBatchGetItem == false)
            {
                if (ItemDataUtility.IsItem(this._cacheItemID))
                {
                    int itemCount = int.Parse(this._cacheStack);
                    AnimationSpecialGet.ShowAnimation(AnimationSpecialGet.RewardType.Item, this._cacheItemID, itemCount);
                    action();
                    return;
                }

                if (UIAccumulateBaseHelper.IsContainKey(UIAccumulateBaseHelper.CheckType.KeyToCoinTypeIndex, this._cacheMoneyType) == false)
                {
                    CommonLogger.Error("[UIMailCenter.SendFeedback] UIAccumulateBaseHelper.CheckType.KeyToCoinTypeIndex data not contain key [" + this._cacheMoneyType + "]");
                    action();
                    return;
                }

                int rewardIndex = UIAccumulateBaseHelper.GetCoinIndex(this._cacheMoneyType);
                try
                {
                    AnimationSpecialGet.RewardType rewardType = (AnimationSpecialGet.RewardType)rewardIndex;
                    AnimationSpecialGet.ShowAnimation(rewardType, -1, int.Parse(this._cacheStack));
                }
                catch (Exception ex)
                {
                    CommonLogger.Error("[UIMailCenter.SendFeedback] Occur exception [" + ex.Message + "]");
                    CommonLogger.Error("[UIMailCenter.SendFeedback] AnimationSpecialGet.RewardType not contain index [" + rewardIndex + "]");
                }
                action();
            }
            else
            {
                if ( removeLength == mailGetAmountOnce || this._isBatchGetItem == false )
                {
                    MessageManager.Instance.SendMessage(SystemMessageType.GetMailItem, removeLength);
                    action();
                }
                else
                {
                    MessageManager.Instance.SendMessage(SystemMessageType.BackPackFullOnlyGetSomeItem, removeLength);
                    action();
                }
            }
        }

        /// <summary>
        /// Sets the take-all text to the given count. The empty-mailbox message appears only when
        /// the current type's count is 0, and both tab labels get the counts appended, as in "(3)".
        /// </summary>
        private void RefreshLabel(UIMailCenter.MailType mailType, int mailGetAmountOnce)
        {
            this.getItemsButtonText.text = string.Format(Localization.Get("681"), mailGetAmountOnce);
            this.mailBoxEmptyMessage.text =
                (mailType == UIMailCenter.MailType.Personal
                    ? this._currentPlayerInfo.MailPersonalCount
                    : this._currentPlayerInfo.MailAccountCount) > 0
                    ? string.Empty
                    : Localization.Get("SYS000559");
            this.personalBtnLabel.text = Localization.Get("913") + "(" + this._currentPlayerInfo.MailPersonalCount.ToString() + ")";
            this.accountBtnLabel.text = Localization.Get("914") + "(" + this._currentPlayerInfo.MailAccountCount.ToString() + ")";
        }
    }
}
