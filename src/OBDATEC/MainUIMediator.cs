/*
 * Holds the main UI's shared player state, such as currency values, awake data, the selected item
 * and the crafting material list, and exposes many replaceable delegate hooks that other UI pages
 * assign to receive events. Incoming updates go through the ReceiveUpdate* and On*Update methods,
 * which store the new value and, for the currencies, then invoke the matching hook. Init resets
 * many of those hooks to no-ops. The equipment calculations read the experience table that the
 * SelectItem setter caches in _expRef when it receives an Equip, so SelectItem must be set first.
 * The Kakin page, the diamond menu and the gacha and gift animations load asynchronously through
 * UIPrefabManager, usually behind a LoadUI blocking panel, and finish in callbacks that keep the
 * created object for a later close or destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Zenlebex.Framework;
using Zenlebex.Framework.SyncEntityFramework;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    /// <summary>
    /// Passes itself as the type argument of BasePlayerInfoMediator; the methods below reach the
    /// shared instance as BasePlayerInfoMediator&lt;MainUIMediator&gt;.Instance and send item RPCs
    /// through the base's _ownerInfo.
    /// </summary>
    public class MainUIMediator : BasePlayerInfoMediator<MainUIMediator>
    {
        /// <summary>
        /// Materials picked for a crafting step; AddMaterialItem caps the list at 8 entries, and
        /// CleanMaterialItem empties it together with MaterialCountList.
        /// </summary>
        public List<OBDATEC.Protocol.ItemBase> MaterialItemList = new List<OBDATEC.Protocol.ItemBase>();
        /// <summary>
        /// Parallel count list; CleanMaterialItem empties it at the same time as MaterialItemList.
        /// </summary>
        public List<int> MaterialCountList = new List<int>();
        /// <summary>
        /// Localization key passed to Localization.Get in ApNotifiacationAdder; the localized text
        /// is formatted with the player name and then serves as the notification's identifying
        /// message.
        /// </summary>
        public const string APFullMessage = "1128";

        // 全黑shader
        public Texture2D SVBlack;

        // 全白shader
        public Texture2D SVWhite;

        public object SelectObject;

        public int TradeStackNum;

        public int ExpBarFrame = 60;

        public string Above20Prefs = "Above20";
        public bool BusinessUISpriteShow = true;

        public int ProbStone;
        public SubAvatarMediator.SubAvatarCellData SelectedSlotSubAvatarItemPos = new SubAvatarMediator.SubAvatarCellData();
        /// <summary>
        /// ReceiveUpdateAP looks this key up in the CharacterMastery table; when the key exists,
        /// that entry's AttributeValue times 0.01 is subtracted from the AP recovery cycle time.
        /// </summary>
        public int APBonusID;

        public int ShopBonusID;
        public float ActionPointCounter;
        /// <summary>
        /// ReceiveUpdateAP reads this through the shared instance as the moment the next AP point
        /// arrives; when that moment is already past, the first point counts as arriving
        /// immediately.
        /// </summary>
        public DateTime APRecoverTime;

        public DateTime APNoticeTime;
        public float CountDown;

        public bool IsRemainCountDown;
        public bool IsRelife;

        public int OrigLevel;

        public long OrigExp;

        public int FlowIndex;

        public bool IsRecastLimit;

        public int StrengNeedMoney;
        public int EmoID;
        public UIGroupManager GroupManager;

        /// <summary>
        /// Passed as the machine number to the gacha animation when OnEggRun gets a command other
        /// than 2, 4 or 5.
        /// </summary>
        public int CurrentGachaMachineID;

        public int AutoWalkMissionElementIndex;

        public bool IsAwakeButtonClicked;

        #region Main_Money

        /// <summary>
        /// Currency and progress values; each one changes only through its own ReceiveUpdate* or
        /// On*Update method below and is exposed through a read-only property.
        /// </summary>
        private int _money;
        private int _diamond;
        private int _exchange;
        private int _exp;
        private int _ap;
        private int _fragment;
        private int _awakeLevel;

        // playerExmemory
        private List<int> _playerExmemoryLV = new List<int>();

        // playerCombatInfo
        private Dictionary<string, int> _playerCombatInfo = new Dictionary<string, int>();

        /// <summary>
        /// Open-vertex counts per awake level group; OnAwakeLevelGroupOpenVertexCountUpdate merges
        /// decoded data into this dictionary instead of replacing it.
        /// </summary>
        private Dictionary<string, int> _awakeLevelGroupOpenVertexCountDict = new Dictionary<string, int>();

        /// <summary>
        /// Each OnAwakeOpenVertexDictUpdate call replaces this dictionary with a newly decoded one,
        /// so a caller that kept the earlier instance from AwakeOpenVertexDict does not see later
        /// updates.
        /// </summary>
        private Dictionary<string, object> _awakeOpenVertexDict = new Dictionary<string, object>();

        // playerGuild
        private string _guildData;

        /// <summary>
        /// Awake fragment counts keyed by property name; OnAwakeFragmentUpdate writes to it and
        /// GetAwakeFragmentValue reads from it.
        /// </summary>
        private Dictionary<string, int> _awakeFragmentDict = new Dictionary<string, int>();

        #endregion Main_Money

        public Dictionary<string, OBDATEC.Common.BillingUtility.ProductIDTimeGroup> ProductIDTimeGroup = new Dictionary<string, OBDATEC.Common.BillingUtility.ProductIDTimeGroup>();
        /// <summary>
        /// The computed moment at which AP becomes full. It is DateTime.MinValue until
        /// ReceiveUpdateAP computes a value, and ApNotifiacationAdder schedules a notification only
        /// while this time is later than now.
        /// </summary>
        private DateTime _aprecoverTime = DateTime.MinValue;

        /// <summary>
        /// The diamond menu instance. _openDiamondMenuAsync loads the prefab only while this is
        /// null; otherwise it hands the existing object straight to _openDiamondCallBack.
        /// </summary>
        private GameObject menuObject;
        // The group manager open under the diamond shop: its Open takes GroupManager, its close gives it back.
        private UIGroupManager _groupManagerUnderDiamond;
        /// <summary>
        /// Root of the most recently loaded Kakin page, set by both Kakin load callbacks and used
        /// by CloseKakinPage.
        /// </summary>
        private GameObject _kakinObject;

        // current Item Which is Selected;
        private OBDATEC.Protocol.ItemBase _selectItem;

        // current Avatar Which is Selected;
        private string _selectAvatarPos;

        /// <summary>
        /// Experience thresholds for the quality of the selected equipment, indexed by level. The
        /// SelectItem setter assigns it only for an Equip, so a null or non-equip selection leaves
        /// the previous table in place.
        /// </summary>
        private List<long> _expRef;

        /// <summary>
        /// The gacha animation object from the latest load; OnEggPlayFinish destroys it.
        /// </summary>
        private GameObject _eggPlay;
        /// <summary>
        /// The gift box object from the latest load; OnGiftPlayFinish destroys it.
        /// </summary>
        private GameObject _giftPlay;

        /// <summary>
        /// 在這個 MainUIMediator 定義要開放別處複寫的functor
        /// 也就是別的UI page可以define自己專屬的處理方法，用作UI擴充
        /// </summary>
        #region MainUIMediator functor define

        public OBDATEC.Protocol.ItemBase SelectItem
        {
            get
            {
                return _selectItem;
            }
            // Always stores the value. For an Equip it also finds the EquipData by ItemID, uses
            // that data's Quality as a byte key into EquipExpData.DataDictExp, and caches the
            // resulting list in _expRef. For example, an equip whose data has Quality 3 makes
            // _expRef the list stored under key 3.
            set
            {
                _selectItem = value;
                if (value is OBDATEC.Protocol.Equip)
                {
                    OBDATEC.Protocol.Equip equip = value as OBDATEC.Protocol.Equip;
                    _expRef = OBDATEC.Common.EquipExpData.DataDictExp[(byte)OBDATEC.Common.BaseData<int, OBDATEC.Common.EquipData>.Data[((OBDATEC.Protocol.ItemBase)equip).ItemID].Quality];


                }
            }

        }

        public string SelectAvatarPos
        {
            get
            {
                return _selectAvatarPos;
            }
            set
            {
                _selectAvatarPos = value;
            }
        }

        public int Fragment
        {
            get
            {
                return _fragment;
            }
        }

        public int Diamond
        {
            get
            {
                return _diamond;
            }
        }

        public int Exchange
        {
            get
            {
                return _exchange;
            }
        }

        public int Money
        {
            get
            {
                return _money;
            }
        }

        public int Exp
        {
            get
            {
                return _exp;
            }
        }

        public int AP
        {
            get
            {
                return _ap;
            }
        }

        public int AwakeLevel
        {
            get
            {
                return _awakeLevel;
            }
        }

        public Dictionary<string, object> AwakeOpenVertexDict
        {
            get { return _awakeOpenVertexDict; }
        }

        public Dictionary<string, int> AwakeLevelGroupOpenVertexCountDict
        {
            get { return _awakeLevelGroupOpenVertexCountDict; }
        }

        public Dictionary<string, int> PlayerCombatInfo
        {
            get
            {
                return _playerCombatInfo;
            }
        }

        public List<int> PlayerExmemoryLV
        {
            get
            {
                return _playerExmemoryLV;
            }
            set
            {
                _playerExmemoryLV = value;
            }
        }

        public string PlayerGuildData
        {
            get
            {
                return _guildData;
            }
            set
            {
                _guildData = value;
            }
        }

        /// <summary>
        /// 目前玩家是否正在忙碌中，沒辦法進行黑拍
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is player busy in business; otherwise, <c>false</c>.
        /// </value>
        public bool IsPlayerBusyInBusiness { get; set; }

        public int RaidPoint { get; set; }

        public int GuildUnreadMessageCount { get; set; }

        public bool IsFirstTimeLogin { get; set; }
        public int LoginCountNumber { get; set; }
        public int LoginRewardRound { get; set; }
        public OBDATEC.Common.LoginPlay.LoginPlayType CurrentLoginPlayType { get; set; }

        #region  UI Event
        /// <summary>
        /// Each hook starts as an empty lambda, so callers like ReceiveUpdateMoney and SetFlowIndex
        /// can invoke it without a null check, and assigning null to such a hook makes those
        /// callers fail. Pages replace a hook by assigning to it, so only the most recent
        /// assignment receives the event.
        /// </summary>
        public Action<System.Action<System.Action>> OnAwakeVertexDemoFinished = (callback) => { };
        public Action OnItemListAllButtonClicked = () => { };
        public Action<bool> OnManufactureControllerOpenState = (value) => { };
        public Action<List<SelectItemInfo>> OnSelectItemFinished = (selectItemList) => { };
        public Action<int[]> OnSelectListRefresh = (data) => { };
        public Action<int, OBDATEC.Protocol.Equip> OnAccessoryBtnClicked = (state, equip) => { };
        public Action OnBaseItemListDestroy = () => { };
        public Action<int, int, int, int> OnPressButtonClicked = (buttonIndex, itemID, itemPos, curPressType) => { };
        public Action<string, long> OnPartyMemberSetReady = (name, isReady) => { };
        public Action<string, global::Protocol.MatchData, OBDATEC.Common.SceneMain> OnPartyQuestCellClicked = (teamUID, matchData, sceneMainData) => { };
        public Action<string> OnGetPartyMissionData = (data) => { };
        public Action<List<Transform>> OnBannerInitFinished = (transList) => { };
        public Action<int, int, int> OnInfiniteBehaviorClicked = (itemDataIndex, itemContainerPos, itemID) => { };
        public Action<long[]> OnMailRemoveUpdate = (removeMailGuid) => { };
        public Action<bool> OnMoveable = (able) => { };
        public Action<int> OnTradeCountMenuClicked = (stackNum) => { };
        public Action<int> OnMemberKickButtonClicked = (memberIndex) => { };
        public Action<int> OnMemoryPieceClicked = (pieceType) => { };
        public Action<int> OnMaterialCellClicked = (pieceType) => { };
        public Action<int> OnFlowIndex = (flowIndex) => { };
        public Action<object> OnObjectBtnSelected = (obj) => { };
        public Action<OBDATEC.Protocol.ItemBase> OnItemBtnSelected = (obj) => { };
        public Action<OBDATEC.Protocol.ItemBase, int> OnManufactureItemFinished = (obj, itemPos) => { };
        public Action<OBDATEC.ClientPlugin.MallTableList> OnKaKinSelected = (obj) => { };
        public Action<OBDATEC.Protocol.ItemBase> OnEquipBtnClicked = (obj) => { };
        public Action<ItemFilterType> OnItemFilterChanged = (type) => { };
        public Action<OBDATEC.Common.FilterSortType> OnItemSortFilterChanged = (type) => { };
        public Action<EquipPosType> OnEquipFilterChanged = (type) => { };
        public Action<global::Protocol.TrainingType> OnTrainingTypeFilterChanged = (type) => { };
        public Action<global::Protocol.TrainingRank> OnTrainingRankFilterChanged = (type) => { };
        public Action<bool> OnTradeCheckOutClicked = (isOpened) => { };
        public Action OnKaKinChange = () => { };
        public Action OnAddMaterialItem = () => { };
        public Action OnCleanMaterialItem = () => { };
        public Action<string, global::UIAvatarPosButton> OnCellChangedToSubAvatarInfo = (a, b) => { };
        public Action<string, global::UIAvatarPosButton> OnAvatarPageCellChanged = (a, b) => { };
        public Action OnCellSelectionChanged = () => { };
        public Action OnGuildUpdateButtonClicked = () => { };
        public Action<string> OnGuildManagePageSearchButtonClicked = (value) => { };
        public Action<string> OnGuildApplierReplied = (value) => { };
        public Action<int, int> OnAwakeIconClicked = (group, id) => { };
        public Action OnAwakeInfoTurnOff = () => { };
        public Action OnMessageBoardCellFinishReposition = () => { };
        public Action OnStreng = () => { };
        public Action<OBDATEC.Common.AvatarData, int> OnAvatarUpdate = (data, i) => { };
        public Action<bool> OnAvatarErrorGender = (balue) => { };
        public Action OnFriend = () => { };
        public Action OnTutorialGachaEnd = () => { };
        public Action<long[], string[], int, int> OnMailTakeBtnClicked = (guid, infos, itemID, selectIndex) => { };
        public Action OnMainUIClose = () => { };
        public Action OnMainUIReturn = () => { };
        public Action EndAutoWalkOpenMissionElementUI = () => { };
        public Action<BlockingPanel.BlockingType> OnClickBlockingPanel = (a) => { };
        public Action<int, int> OnRaidBossHPUpdate = (a, b) => { };
        public Action<int> OnRaidFreeTicketUpdate = (a) => { };
        public Action<global::GoogleSkuInfo> OnDiamondClick = (product) => { };
        public Action OnAllBillboardDataReceived = () => { };
        public Action<int> OnGMReportFinished = (result) => { };
        public Action<int> OnGuildLeaveEvent = (result) => { };
        public Action OnAwakeUpdate = () => { };
        public Action<string> OnMailListUpdate = (mailList) => { };
        public Action<string> OnExmemorySuccess = (levelList) => { };
        public Action<int> OnReceiveTradeCancelRPC = (cancelType) => { };
        public Action<long[]> OnReceiveTradeMoneyRPC = (updateMoney) => { };
        public Action<int> OnTodayRPUpdate = (todayRP) => { };
        public Action<int> OnTodayRankUpdate = (todayRank) => { };
        public Action<long[]> OnReceiveTraderSubmit = (submitData) => { };
        public Action<long[]> OnReceiveTraderConfirm = (submitData) => { };
        public Action<bool, int> OnReceiveTradeConfirmResultRPC = (confirmResult, messageType) => { };
        public Action<int, int[], int[]> OnReceiveTradeUpdateRPC = (traderType, itemID, itemStackNum) => { };
        public Action<string> OnMessageBoardListUpdate = (messageBoardList) => { };
        public Action<string> OnBillboardListUpdate = (guildBillboardList) => { };
        public Action<string> OnGuildApplierListUpdate = (guildApplierList) => { };
        public Action<string> OnGuildListUpdate = (guildList) => { };
        public Action<string> OnGuildMemberDataUpdate = (memberName) => { };
        public Action OnGuildMiscDataUpdate = () => { };
        public Action OnGuildManagePageListUpdate = () => { };
        public Action OnFragmentUpdate = () => { };
        public Action OnMoneyUpdated = () => { };
        public Action OnDiamondUpdated = () => { };
        public Action OnExchangeUpdated = () => { };
        public Action OnExpUpdated = () => { };
        public Action OnAPUpdated = () => { };
        public Action OnMailUpdated = () => { };
        public Action<int> OnGetDailyReward = (rewardNumber) => { };
        public Action OnGetNewDiamondTable = () => { };
        public Action<OBDATEC.ClientPlugin.ICharacterBase> OnChangeStateRate = (info) => { };
        public Action OnSubAvatarUpdate = () => { };
        public Action UpdateSubAvatarList = () => { };
        public Action OnCloseBuyDiamondList = () => { };
        #endregion UI Event

        #endregion MainUIMediator functor define

        /// <summary>
        /// Starts an asynchronous load of the black view-mask texture on this object's coroutine
        /// runner. The result reaches the caller only through callBack; this method does not store
        /// it in SVBlack.
        /// </summary>
        public void LoadBlackSV(UIPrefabManager.UnityObjectCallback callBack)
        {
            StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(this.gameObject, callBack, "ResourcesAB/ShaderTexture/ViewMask_Xray_black"));
        }

        /// <summary>
        /// Same as LoadBlackSV but for the white view-mask texture; SVWhite is not set here either.
        /// </summary>
        public void LoadWhiteSV(UIPrefabManager.UnityObjectCallback callBack)
        {
            StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(this.gameObject, callBack, "ResourcesAB/ShaderTexture/ViewMask_Xray_white"));
        }

        #region overloadMethods
        /// <summary>
        /// Resets many hooks to empty lambdas so handlers left by earlier pages stop firing. Hooks
        /// that are not listed here, such as OnMoneyUpdated, OnAPUpdated and OnMainUIClose, keep
        /// whatever handler was last assigned to them.
        /// </summary>
        public override void Init()
        {
            OnAwakeVertexDemoFinished = (callback) => { };
            OnItemListAllButtonClicked = () => { };

            OnGMReportFinished = (result) => { };

            OnGuildLeaveEvent = (result) => { };

            OnReceiveTraderConfirm = (submitData) => { };

            OnManufactureControllerOpenState = (value) => { };
            OnSelectItemFinished = (selectItemList) => { };
            OnSelectListRefresh = (data) => { };
            OnAccessoryBtnClicked = (state, equip) => { };
            OnMailTakeBtnClicked = (guid, infos, itemID, selectIndex) => { };
            OnBannerInitFinished = (transList) => { };

            OnAwakeInfoTurnOff = () => { };
            OnAwakeUpdate = () => { };
            OnAwakeIconClicked = (group, id) => { };
            OnMemberKickButtonClicked = (memberIndex) => { };

            OnBaseItemListDestroy = () => { };
            OnMailRemoveUpdate = (removeMailGuid) => { };
            OnMailListUpdate = (mailList) => { };
            OnMoveable = (able) => { };
            OnTradeCountMenuClicked = (stackNum) => { };
            OnAvatarUpdate = (_, __) => { };
            OnStreng = () => { };
            OnMessageBoardCellFinishReposition = () => { };
            OnMessageBoardListUpdate = (messageBoardList) => { };
            OnAllBillboardDataReceived = () => { };
            OnBillboardListUpdate = (guildBillboardList) => { };
            OnGuildApplierListUpdate = (guildApplierList) => { };
            OnGuildListUpdate = (guildList) => { };
            OnMaterialCellClicked = (pieceType) => { };
            OnMemoryPieceClicked = (pieceType) => { };
            OnFlowIndex = (flowIndex) => { };
            OnExmemorySuccess = (levelList) => { };

            OnTradeCheckOutClicked = (isOpened) => { };
            OnTodayRPUpdate = (todayRP) => { };
            OnTodayRankUpdate = (todayRank) => { };
            OnReceiveTradeCancelRPC = (cancelType) => { };
            OnReceiveTradeMoneyRPC = (updateMoney) => { };
            OnReceiveTradeConfirmResultRPC = (confirmResult, messageType) => { };
            OnReceiveTradeUpdateRPC = (traderType, itemID, itemStackNum) => { };

            OnObjectBtnSelected = (obj) => { };
            OnItemBtnSelected = (obj) => { };
            OnEquipBtnClicked = (obj) => { };
            OnKaKinSelected = (obj) => { };

            OnTrainingTypeFilterChanged = (type) => { };
            OnTrainingRankFilterChanged = (type) => { };
            OnItemSortFilterChanged = (type) => { };
            OnItemFilterChanged = (type) => { };
            OnEquipFilterChanged = (type) => { };

            OnGuildUpdateButtonClicked = () => { };
            OnGuildManagePageSearchButtonClicked = (value) => { };
            OnKaKinChange = () => { };
            OnAddMaterialItem = () => { };
            OnCleanMaterialItem = () => { };

            OnGuildManagePageListUpdate = () => { };
            OnGuildMiscDataUpdate = () => { };
            OnGuildMemberDataUpdate = (a) => { };
            OnGuildApplierReplied = (value) => { };
            OnAvatarErrorGender = (balue) => { };
            OnFriend = () => { };
            OnInfiniteBehaviorClicked = (itemDataIndex, itemContainerPos, itemID) => { };
            OnReceiveTraderSubmit = (submitData) => { };
            OnGetPartyMissionData = (data) => { };
            OnPartyQuestCellClicked = (teamUID, matchData, sceneMainData) => { };
            OnPartyMemberSetReady = (name, isReady) => { };
            OnPressButtonClicked = (buttonIndex, itemID, itemPos, curPressType) => { };

            OnRaidBossHPUpdate = (curHP, maxHP) => { };
            OnRaidFreeTicketUpdate = (freeTicket) => { };
        }
        #endregion

        /// <summary>
        /// Null items are ignored, and once 8 items are held further additions are dropped
        /// silently. Only an accepted item fires OnAddMaterialItem; for example, with 8 materials
        /// already held, a ninth call changes nothing and raises no event.
        /// </summary>
        public void AddMaterialItem(OBDATEC.Protocol.ItemBase item)
        {
            if (item != null && MaterialItemList.Count < 8)
            {
                MaterialItemList.Add(item);
                if (OnAddMaterialItem != null)
                {
                    OnAddMaterialItem();
                }
            }
        }

        // awake Fragment
        public int GetAwakeFragmentValue(string key)
        {
            // A missing key is logged as an error and returns 0, so a caller cannot tell a missing
            // entry apart from a real count of zero.
            if (_awakeFragmentDict.ContainsKey(key))
            {
                return _awakeFragmentDict[key];
            }
            CommonLogger.Error(string.Format("[MainUIMediator.Instance.GetAwakeFragmentValue] AwakeFragmentDict not contain key [{0}]", key));
            return 0;
        }

        /// <summary>
        /// Removes entries from the front of both material lists until each is empty, then fires
        /// OnCleanMaterialItem. The null check there matters only if a page has assigned null to
        /// that hook.
        /// </summary>
        public void CleanMaterialItem()
        {
            while (MaterialItemList.Count > 0)
            {
                MaterialItemList.RemoveAt(0);
            }
            while (MaterialCountList.Count > 0)
            {
                MaterialCountList.RemoveAt(0);
            }
            if (OnCleanMaterialItem != null)
            {
                OnCleanMaterialItem();
            }
        }

        /// <summary>
        /// 煉成後需要做清空操作
        /// </summary>
        public void CleanItem()
        {
            // Goes through the SelectItem setter. Because null is not an Equip, _expRef keeps the
            // table of the last selected equipment.
            SelectItem = null;
            ProbStone = 0;
            CleanMaterialItem();
        }

        /// <summary>
        /// Stores the index before invoking OnFlowIndex, so a handler that reads FlowIndex sees the
        /// new value.
        /// </summary>
        public void SetFlowIndex(int flowIndex)
        {
            FlowIndex = flowIndex;
            OnFlowIndex(flowIndex);
        }

        /// <summary>
        /// Returns the index of the first threshold in _expRef that is greater than exp, or the
        /// list length if none is. For example, with thresholds {100, 300, 600}, exp 250 fails
        /// 250&lt;100 and passes 250&lt;300, so it returns 1; exp 600 or more returns 3. SelectItem
        /// must have received an Equip before this is called.
        /// </summary>
        public int ExpToEnLv(float exp)
        {
            for (int i = 0; i < _expRef.Count; i++)
            {
                if (exp < _expRef[i])
                {
                    return i;
                }
            }
            return _expRef.Count;
        }

        /// <summary>
        /// Returns false unless the selected item is an Equip. This reads the quality experience
        /// table directly rather than using _expRef, so it does not rely on the table cached by the
        /// setter.
        /// </summary>
        public bool CanEquipLevelUp(int lv)
        {
            OBDATEC.Protocol.Equip equip;
            if (_selectItem is OBDATEC.Protocol.Equip)
            {
                equip = _selectItem as OBDATEC.Protocol.Equip;
            }
            else
            {
                return false;
            }

            // All four conditions must hold: lv is below the length of the quality's experience
            // table, below EquipLevelLimit, a ReforgeData entry exists for ReforgeNum + 1, and lv
            // is below that entry's LevelLimit. For example, a table of 20 levels, EquipLevelLimit
            // 15 and a next-reforge LevelLimit of 10 allow only lv 0 to 9.
            if (lv < OBDATEC.Common.EquipExpData.DataDictExp[(byte)OBDATEC.Common.BaseData<int, OBDATEC.Common.EquipData>.Data[((OBDATEC.Protocol.ItemBase)equip).ItemID].Quality].Count &&
                lv < OBDATEC.Common.BaseData<int, OBDATEC.Common.EquipData>.Data[((OBDATEC.Protocol.ItemBase)equip).ItemID].EquipLevelLimit &&
                OBDATEC.Common.BaseData<int, OBDATEC.Common.ReforgeData>.Data.ContainsKey(equip.ReforgeNum + 1) &&
                lv < OBDATEC.Common.BaseData<int, OBDATEC.Common.ReforgeData>.Data[equip.ReforgeNum + 1].LevelLimit)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A negative level returns 0. Any other level indexes _expRef directly, so lv must be
        /// below its Count and the table must already have been set through SelectItem.
        /// </summary>
        public long GetThisLevelNeedExp(int lv)
        {
            if (lv < 0)
            {
                return 0;
            }
            return _expRef[lv];
        }

        /// <summary>
        /// Builds the attributes in three layers: base combat values, then enhance bonuses, then
        /// reforge bonuses multiplied by lv. The later layers only add to keys that the base layer
        /// created. If no Equip is selected, it returns an empty dictionary.
        /// </summary>
        public Dictionary<string, float> GetAttrReforgeLv(int lv)
        {
            Dictionary<string, float> attr = new Dictionary<string, float>();
            OBDATEC.Protocol.Equip equip;
            if (_selectItem is OBDATEC.Protocol.Equip)
            {
                equip = _selectItem as OBDATEC.Protocol.Equip;
            }
            else
            {
                return attr;
            }
            OBDATEC.Common.EquipData equipData = OBDATEC.Common.BaseData<int, OBDATEC.Common.EquipData>.Data[((OBDATEC.Protocol.ItemBase)equip).ItemID];
            //combat attr
            foreach (KeyValuePair<string, int> p in equipData.CombatAttrData)
            {
                // Base values of zero or less are left out. Since the later layers only touch
                // existing keys, such an attribute also gets no enhance or reforge bonus.
                if (p.Value > 0)
                {
                    attr[p.Key] = p.Value;
                }
            }

            int career = equipData.CareerLimit;
            int enhanceLevel = equip.EnhanceLevel;
            int group = equipData.EnhanceGroup;
            // Chooses the enhance ability by the equip data's career limit, accessory kind and
            // quality and by the item's current enhance level. A null result skips the enhance
            // layer entirely.
            OBDATEC.Common.EnhanceAbility enhanceAbility = OBDATEC.Common.EnhanceAbility.GetInstance(career, equipData.EnhanceAccessoryKind, equipData.Quality, enhanceLevel);
            if (enhanceAbility != null)
            {
                //enhance attr
                foreach (KeyValuePair<string, float> p in enhanceAbility.EnhanceAttrTable)
                {
                    if (attr.ContainsKey(p.Key))
                    {
                        // Each enhance value is multiplied by the EnhanceGroupData factor for the
                        // same key in the equip's enhance group. For example, base 100, enhance
                        // value 5 and factor 1.2 give 106.
                        attr[p.Key] += p.Value * OBDATEC.Common.BaseData<int, OBDATEC.Common.EnhanceGroupData>.Data[group].enhanceAttrData[p.Key];
                    }
                }
            }
            //reforge attr
            foreach (KeyValuePair<string, int> p in equipData.ReforgeCombatAttrData)
            {
                // Adds the per-level reforge value times lv. Continuing the example, a reforge
                // value of 4 at lv 3 adds 12, so the attribute ends at 118.
                if (attr.ContainsKey(p.Key))
                {
                    attr[p.Key] += p.Value * lv;
                }
            }
            return attr;
        }

        /// <summary>
        /// Leaves closing to the page's own ReturnToMain; if no page has been loaded, it only logs
        /// an error.
        /// </summary>
        public void CloseKakinPage()
        {
            if (_kakinObject != null)
            {
                UIObjKakinPageUnite kakinPageUnite = _kakinObject.GetComponent<UIObjKakinPageUnite>();
                kakinPageUnite.ReturnToMain();
            }
            else
            {
                Debug.LogError("_kakinObject is null");
            }
        }

        /// <summary>
        /// Turns the LoadUI blocking panel on before the asynchronous load; KakinPageCallback turns
        /// it off when the load completes. paras is forwarded to that callback, where exactly one
        /// entry is unboxed as the mall number.
        /// </summary>
        public void OpenKakinPage(List<object> paras)
        {
            Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.LoadUI);
            StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, KakinPageCallback, paras, "ResourcesAB/CommonUINew/KakinPageRoot"));
        }

        /// <summary>
        /// Same load, but the callback treats paras[0] as a string holding the mall number to
        /// select.
        /// </summary>
        public void OpenKakinPageWithSelect(List<object> paras)
        {
            Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.LoadUI);
            StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, KakinPageWithSelectCallback, paras, "ResourcesAB/CommonUINew/KakinPageRoot"));
        }

        /// <summary>
        /// Dispatches on cmd. Command 2 only posts MemoryFragmentNotEnough. Command 5 passes the
        /// first five entries of list as groupNum, rareNum, prob, num and speed. Command 4 plays
        /// the gift box with the whole list. Any other value plays the gacha animation with
        /// list.Length as the buy count and CurrentGachaMachineID as the machine number.
        /// </summary>
        public void OnEggRun(int cmd, long[] list)
        {
            if (cmd == 2)
            {
                MessageManager.Instance.SendMessage(OBDATEC.Common.SystemMessageType.MemoryFragmentNotEnough);
                return;
            }
            int buycount = list.Length;
            if (cmd == 5)//cmdGacha
            {
                // Each long is cast to int, and list must hold at least five entries for this
                // branch.
                StartCoroutine(CmdEggEffectAsync((int)list[0], (int)list[1], (int)list[2], (int)list[3], (int)list[4]));
            }
            else if (cmd == 4)//giftBox
            {
                StartCoroutine(GiftAnimationAsync(list));
            }
            else
            {
                StartCoroutine(EggEffectAsync(buycount, list, CurrentGachaMachineID));
            }
        }

        /// <summary>
        /// Like the other ReceiveUpdate* methods, this stores the value before invoking its hook
        /// without a null check, so handlers read the new value through the property.
        /// </summary>
        public void ReceiveUpdateFragment(int fragment)
        {
            _fragment = fragment;
            OnFragmentUpdate();
        }

        public void ReceiveUpdateMoney(int money)
        {
            _money = money;
            OnMoneyUpdated();
        }

        public void ReceiveUpdateDiamond(int diamond)
        {
            _diamond = diamond;
            OnDiamondUpdated();
        }

        public void ReceiveUpdateExchange(int exchange)
        {
            _exchange = exchange;
            OnExchangeUpdated();
        }

        public void ReceiveUpdateExp(int exp)
        {
            _exp = exp;
            OnExpUpdated();
        }

        /// <summary>
        /// After storing AP and firing OnAPUpdated, and only when a main player exists and AP is
        /// below the maximum for its class and level, this estimates when AP will be full and
        /// stores that time in _aprecoverTime for ApNotifiacationAdder.
        /// </summary>
        public void ReceiveUpdateAP(int ap)
        {
            _ap = ap;
            OnAPUpdated();

            if (MainPlayerInfoComponent.Current != null)
            {
#region AP
                OBDATEC.ClientPlugin.PlayerInfo player = MainPlayerInfoComponent.Current.Info as OBDATEC.ClientPlugin.PlayerInfo;
                int nowAP = ap;
                int MaxAP = OBDATEC.Common.CharAttrMainData.DataDict[(int)player.PlayerClass][player.PlayerLevel].ActionPoint;
                int differenceAP = MaxAP - nowAP;

                float nextAddTime = 0;
                float cycleAddTime = 0;
                // When AP is at or above the maximum, _aprecoverTime keeps its previous value.
                if (differenceAP > 0)
                {
                    // Seconds until the next single point arrives; this stays 0 when APRecoverTime
                    // is not in the future.
                    if (BasePlayerInfoMediator<MainUIMediator>.Instance.APRecoverTime > System.DateTime.Now)
                    {
                        nextAddTime = (float)(BasePlayerInfoMediator<MainUIMediator>.Instance.APRecoverTime - System.DateTime.Now).TotalSeconds;
                    }

                    // ActionPoint counter bonus in Mastery
                    float apPercentBonus = 0;
                    int bonusID = BasePlayerInfoMediator<MainUIMediator>.Instance.APBonusID;
                    if (OBDATEC.Common.BaseData<int, OBDATEC.Common.CharacterMastery>.Data.ContainsKey(bonusID))
                    {
                        OBDATEC.Common.CharacterMastery cm = OBDATEC.Common.BaseData<int, OBDATEC.Common.CharacterMastery>.Data[bonusID];
                        apPercentBonus = cm.AttributeValue * 0.01f;
                    }

                    // Seconds per point taken from the Aprecover constant, minus the mastery
                    // bonus. For example, Value01 300 with AttributeValue 10 gives 300 - 0.1 =
                    // 299.9.
                    cycleAddTime = (OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["Aprecover"].Value01 - apPercentBonus);
                    // After the next point, each remaining point takes a full cycle. For example,
                    // max 50, AP 47, next point in 120 s and a 300 s cycle give 120 + 300 * 2 =
                    // 720 s from now.
                    nextAddTime += (float)(cycleAddTime * (differenceAP - 1));

                    _aprecoverTime = System.DateTime.Now.AddSeconds(nextAddTime);
                    UnityEngine.Debug.Log("[]_aprecoverTime : " + _aprecoverTime);
                }
#endregion AP
            }
        }

        /// <summary>
        /// Adds the key or overwrites it. The long value is cast to int, which in the default
        /// unchecked context keeps only the low 32 bits of values outside the int range.
        /// </summary>
        public void OnAwakeFragmentUpdate(string propKey, long propVal)
        {
            if (_awakeFragmentDict == null)
            {
                CommonLogger.Error("[MainUIMediator.Instance.OnAwakeFragmentUpdate] AwakeFragmentDict is null");
                return;
            }
            _awakeFragmentDict[propKey] = (int)propVal;
        }

        public void OnAwakeLevelUpdate(int awakeLevel)
        {
            _awakeLevel = awakeLevel;
        }

        /// <summary>
        /// Replaces the whole dictionary with the decoded data and raises no hook.
        /// </summary>
        public void OnAwakeOpenVertexDictUpdate(string openVertexData)
        {
            _awakeOpenVertexDict = OBDATEC.Protocol.NormalDictCodec.Decode(openVertexData);
        }

        /// <summary>
        /// Merges rather than replaces: decoded keys overwrite or add entries, and keys absent from
        /// the new data keep their old counts. Each value is unboxed with (int), so the decoder
        /// must produce boxed ints; a boxed long would throw InvalidCastException.
        /// </summary>
        public void OnAwakeLevelGroupOpenVertexCountUpdate(string dictData)
        {
            Dictionary<string, object> weaponGroupDict = OBDATEC.Protocol.NormalDictCodec.Decode(dictData);
            Dictionary<string, object>.Enumerator enumerator = weaponGroupDict.GetEnumerator();

            while (enumerator.MoveNext())
            {
                if (_awakeLevelGroupOpenVertexCountDict.ContainsKey(enumerator.Current.Key))
                {
                    _awakeLevelGroupOpenVertexCountDict[enumerator.Current.Key] = (int)enumerator.Current.Value;
                }
                else
                {
                    _awakeLevelGroupOpenVertexCountDict.Add(enumerator.Current.Key, (int)enumerator.Current.Value);
                }
            }
        }

        public void OnCombatInfoUpdate()
        {
        }

        /// <summary>
        /// Sends the use-item RPC through _ownerInfo with 0, the item ID, the main player's forward
        /// vector, an empty string and false; MainPlayerInfoComponent.Current must be set.
        /// </summary>
        public void OnItemUsed(int itemID)
        {
            _ownerInfo.SendRPCUseItem(0, itemID, MainPlayerInfoComponent.Current.transform.forward, string.Empty, false);
        }

        /// <summary>
        /// Sends the same RPC, then passes the item ID and count to ContainerMediator's
        /// SetDropDataOnUsingItem.
        /// </summary>
        public void OnItemUsed(int itemID, int itemNum)
        {
            _ownerInfo.SendRPCUseItem(0, itemID, MainPlayerInfoComponent.Current.transform.forward, string.Empty, false);
            BasePlayerInfoMediator<ContainerMediator>.Instance.SetDropDataOnUsingItem(itemID, itemNum);
        }

        public void OpenDiamondMenu()
        {
            // The loading and opening happen in _openDiamondMenuAsync and _openDiamondCallBack.
            StartCoroutine(_openDiamondMenuAsync());
        }

        /// <summary>
        /// Runs as the menu's OnMenuClosed handler. It unsubscribes itself before destroying the
        /// menu, then restores the GroupManager that _openDiamondMenuAsync saved on the first load,
        /// and finally fires OnCloseBuyDiamondList.
        /// </summary>
        public void CloseDiamondMenu()
        {
            menuObject.GetComponent<UIMgrMenu>().OnMenuClosed -= new UIMgrMenu.OnMenuClosedEvent(CloseDiamondMenu);
            Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(menuObject);
            GroupManager = _groupManagerUnderDiamond;

            if (OnCloseBuyDiamondList != null)
            {
                OnCloseBuyDiamondList.Invoke();
            }
        }

        /// <summary>
        /// Uses the localized text, formatted with the player name, as the notification's identity.
        /// It first removes any pending notification with that text, then schedules a new one at
        /// _aprecoverTime if that time is still ahead. Without a main player the text stays empty
        /// and nothing is removed or added.
        /// </summary>
        public void ApNotifiacationAdder()
        {
            string name = string.Empty;
            if (MainPlayerInfoComponent.Current != null)
            {
                name = string.Format(global::Localization.Get(APFullMessage), MainPlayerInfoComponent.Current.PlayerInfo.PlayerName);
            }

            if (!string.IsNullOrEmpty(name))
            {
                Zenlebex.Framework.Singleton<global::NotificationManager>.Instance.RemoveNotificationMsg(name);
            }

            if (_aprecoverTime > DateTime.Now && !string.IsNullOrEmpty(name))
            {
                Zenlebex.Framework.Singleton<global::NotificationManager>.Instance.RemoveNotificationMsg(name);
                Zenlebex.Framework.Singleton<global::NotificationManager>.Instance.AddNewNotificationMsgWithSubMessage(name, string.Empty, _aprecoverTime);
            }
        }

        #region IOS rate stuff
        /// <summary>
        /// Opens url when it is not empty, stores RateMyApplication = 1 in PlayerPrefsAdapter when
        /// isSetUp is true, and, when a main player exists, sends the MiscCmd RPC with the
        /// RateMyApplication subcommand and value 1.
        /// </summary>
        public void OpenRateMyApplication(string url, bool isSetUp = true)
        {
            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }

            if (isSetUp)
            {
                PlayerPrefsAdapter.SetInt(PlayerPrefsAdapter.RateMyApplication, 1);
            }

            if (MainPlayerInfoComponent.Current != null)
            {
                MainPlayerInfoComponent.Current.PlayerInfo.SendRPC((byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.MiscCmd, (int)OBDATEC.Protocol.EntityBase.PlayerInfoRPC_MiscCmd.RateMyApplication, new long[] { 1 }, string.Empty);
            }
        }
        #endregion
        #region private region

        /// <summary>
        /// Turns the blocking panel off first, so it clears whether or not the load succeeded. On
        /// success it keeps the page for CloseKakinPage, requests mall shop status, and, when
        /// exactly one parameter was passed, unboxes it as an int mall number.
        /// </summary>
        private void KakinPageCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.LoadUI);
            if (downloadedGameObject != null)
            {
                _kakinObject = downloadedGameObject;
                var kakinPageUnite = _kakinObject.GetComponent<UIObjKakinPageUnite>();
                if (kakinPageUnite == null)
                {
                    UnityEngine.Debug.LogError("[UIObjMainPageButtons.KakinPageCallback] UIObjKakinPageUnite is null. gameObject.name; " + downloadedGameObject.name);
                }
                // Passes the delegate that OnKaKinChange holds at this moment, so a handler
                // assigned to the hook afterwards is not the one this request calls back.
                BasePlayerInfoMediator<KakinMediator>.Instance.RequestMallShopStatus(BasePlayerInfoMediator<MainUIMediator>.Instance.OnKaKinChange);

                if (paraObj.Count == 1)
                {
                    kakinPageUnite.SetMallNum((int)paraObj[0]);
                }
            }
            else
            {
                UnityEngine.Debug.LogError("[UIObjMainPageButtons.KakinPageCallback] KakinPageRoot is null. gameObject.name; " + this.gameObject.name);
            }
        }

        /// <summary>
        /// Same flow as KakinPageCallback without the shop status request. paraObj[0] is cast to
        /// string and parsed with int.Parse, which throws FormatException for non-numeric text.
        /// </summary>
        private void KakinPageWithSelectCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.LoadUI);
            if (downloadedGameObject != null)
            {
                _kakinObject = downloadedGameObject;
                var kakinPageUnite = _kakinObject.GetComponent<UIObjKakinPageUnite>();
                if (kakinPageUnite == null)
                {
                    UnityEngine.Debug.LogError("[UIObjMainPageButtons.KakinPageCallbackSelect] UIObjKakinPageUnite is null. gameObject.name; " + downloadedGameObject.name);
                }

                string breadCrumb = (string)paraObj[0];
                kakinPageUnite.OpenWithSelectMall(int.Parse(breadCrumb));
            }
            else
            {
                UnityEngine.Debug.LogError("[UIObjMainPageButtons.KakinPageCallbackSelect] KakinPageRoot is null. gameObject.name; " + this.gameObject.name);
            }
        }

        /// <summary>
        /// Packs the arguments in the order that EggEffectAsyncCallback reads them back, and waits
        /// for the UIicon_02 atlas to load before instantiating the gacha animation prefab.
        /// </summary>
        private IEnumerator EggEffectAsync(int buycount, long[] list, int machineNum)
        {
            List<object> paraObj = new List<object>();
            paraObj.Add(buycount);
            paraObj.Add(list);
            paraObj.Add(machineNum);
            // load UIAtlas
            yield return StartCoroutine(UIAtlasLoader.LoadAtlas("UIicon_02", this));
            yield return StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, EggEffectAsyncCallback, paraObj, "ResourcesAB/GachaUI/GachaAnimation"));
        }

        /// <summary>
        /// On success, initializes the animation with OnEggPlayFinish as its completion callback,
        /// which later destroys _eggPlay.
        /// </summary>
        private void EggEffectAsyncCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                // init with new gameObject
                int buycount = (int)paraObj[0];
                long[] list = (long[])paraObj[1];
                int machineNum = (int)paraObj[2];
                _eggPlay = downloadedGameObject;
                _eggPlay.GetComponent<global::GachaAnimationScript>().Init(buycount, list, machineNum, OnEggPlayFinish);
            }
            else
            {
                OnEggPlayFinish();
            }
        }

        /// <summary>
        /// Packs the five values in the order that CmdEggEffectAsyncCallback passes them to
        /// CmdInit, then loads the same gacha animation prefab as EggEffectAsync.
        /// </summary>
        private IEnumerator CmdEggEffectAsync(int groupNum, int rareNum, int prob, int num, int speed)
        {
            List<object> paraObj = new List<object>();
            paraObj.Add(groupNum);
            paraObj.Add(rareNum);
            paraObj.Add(prob);
            paraObj.Add(num);
            paraObj.Add(speed);
            yield return StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, CmdEggEffectAsyncCallback, paraObj, "ResourcesAB/GachaUI/GachaAnimation"));
        }

        /// <summary>
        /// The five boxed ints are unboxed in the order they were packed.
        /// </summary>
        private void CmdEggEffectAsyncCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                _eggPlay = downloadedGameObject;
                _eggPlay.GetComponent<global::GachaAnimationScript>().CmdInit((int)paraObj[0],
                (int)paraObj[1],
                (int)paraObj[2],
                (int)paraObj[3],
                (int)paraObj[4]);
            }
            else
            {
                OnEggPlayFinish();
            }
        }

        /// <summary>
        /// Wraps the item list as the single parameter for GiftAnimationCallback and loads the gift
        /// box prefab.
        /// </summary>
        private IEnumerator GiftAnimationAsync(long[] list)
        {
            List<object> paraObj = new List<object>();
            paraObj.Add(list);
            yield return StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, GiftAnimationCallback, paraObj, "ResourcesAB/CommonUINew/GiftboxUI"));
        }

        /// <summary>
        /// On success, keeps the object in _giftPlay and initializes GiftBoxRoot with the list
        /// unpacked from paraObj[0].
        /// </summary>
        private void GiftAnimationCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                _giftPlay = downloadedGameObject;
                _giftPlay.GetComponent<global::GiftBoxRoot>().Init((long[])paraObj[0]);
            }
            else
            {
                OnEggPlayFinish();
            }
        }

        /// <summary>
        /// Destroys the current gacha animation object if one is set; it does not clear the field.
        /// </summary>
        private void OnEggPlayFinish()
        {
            if (_eggPlay != null)
            {
                Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_eggPlay);
            }
        }

        /// <summary>
        /// Destroys the current gift box object if one is set; it does not clear the field.
        /// </summary>
        private void OnGiftPlayFinish()
        {
            if (_giftPlay != null)
            {
                Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_giftPlay);
            }
        }

        /// <summary>
        /// Reads paraObj[1] as a boxed float delay and destroys the loaded object after that delay,
        /// so paraObj needs at least two entries.
        /// </summary>
        private void UICallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                StartCoroutine(DelayDestory(downloadedGameObject, (float)paraObj[1]));
            }
            else
            {
                Debug.LogError("[" + paraObj[1] + "]is null.");
                return;
            }
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so a timeScale of 0 postpones the destroy indefinitely.
        /// </summary>
        private IEnumerator DelayDestory(GameObject downloadedGameObject, float time)
        {
            yield return new WaitForSeconds(time);
            Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(downloadedGameObject);
        }

        /// <summary>
        /// The first open saves the current GroupManager, turns the blocking panel on and loads the
        /// prefab. Later opens pass the existing menuObject straight to the callback with an empty
        /// parameter list.
        /// </summary>
        private IEnumerator _openDiamondMenuAsync()
        {
            if (menuObject == null)
            {
                _groupManagerUnderDiamond = GroupManager;
                Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.LoadUI);
                yield return StartCoroutine(Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, _openDiamondCallBack, "ResourcesAB/CommonUINew/Buy_Diamond"));
            }
            else
            {
                _openDiamondCallBack(menuObject, new List<object>());
            }
        }

        /// <summary>
        /// Turns the blocking panel off. On success it keeps the menu, opens it, and subscribes
        /// CloseDiamondMenu to OnMenuClosed so that closing the menu destroys it and restores
        /// GroupManager.
        /// </summary>
        private void _openDiamondCallBack(GameObject downloadedGameObject, List<object> paraObj)
        {
            Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.LoadUI);
            if (downloadedGameObject != null)
            {
                menuObject = downloadedGameObject;
                menuObject.GetComponent<UIMgrMenu>().Open();
                menuObject.GetComponent<UIMgrMenu>().OnMenuClosed += new UIMgrMenu.OnMenuClosedEvent(CloseDiamondMenu);
            }
        }
        #endregion
    }
}
