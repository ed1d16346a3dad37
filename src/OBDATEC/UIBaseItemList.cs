/*
 * Base behaviour for item-list pages. It plays an opening tween while input is blocked, then
 * prepares its lists, turns on the item filter and subscribes to populator and mediator events.
 * Subclasses use GetFilterItemDataList to turn backpack items into two lists, one of cell data and
 * one of items, pass the cell data to the infinite populator, and refresh single cells after
 * equipment changes. Closing removes the page's state record, unsubscribes, plays the tween in
 * reverse, then releases the lists and destroys the object. Item info panels are loaded as prefabs
 * when first needed and kept in a static array that every list shares.
 */
using Common;
using Zenlebex.Framework;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using System;
using OBDATEC.ClientPlugin;
using OBDATEC.Protocol;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    public class UIBaseItemList : MonoBehaviour
    {
        public delegate void VoidDelegate();

        protected const string _backPackName = "BackPack";
        protected const string _downloadPrefabPath = "ResourcesAB/CommonUINew/";

        /// <summary>
        /// Holds one slot for each entry of _itemInfoPrefabNames, indexed by InfoUIType. It is
        /// static, so a panel loaded by one list is reused by the others until ReleaseAll destroys
        /// it.
        /// </summary>
        protected static BaseItemInfoNew[] _itemInfo;

        /// <summary>
        /// Holds one BegPageCellData for each shown cell, kept in step with _filterItemList so that
        /// index i in both lists refers to the same item.
        /// </summary>
        protected ArrayList _behaviorList;
        protected  Stopwatch _functionTimeCounter;
        protected List<ItemBase> _filterItemList;
        protected List<ItemBase> _backPackList;

        private const float _animationDuration = 0.5f;
        private const string _filePath = "ResourcesAB/CommonUINew/";

        public OBDATEC.Common.FilterUIType ListFilterUIType;
        public OBDATEC.Common.FilterSortType SortType = OBDATEC.Common.FilterSortType.Default;
        public FilterClickType CurFilterClickType = FilterClickType.Mutil;
        public ItemFilterType ListType;
        public BinaryType CurBinaryType;
        public PageType CurPageType = PageType.None;
        public InvokeType CurInvokeType;

        /// <summary>
        /// The order must match the InfoUIType values, because both the download path and the
        /// _itemInfo slot are chosen by casting the type to int.
        /// </summary>
        private static string[] _itemInfoPrefabNames = new string[] { "ItemInfo", "ItemInfo_accessory", "ItemInfo_avatar" };
        /// <summary>
        /// Set by OnUIPressButtonClicked and read by subclasses through the SelectItem properties
        /// below.
        /// </summary>
        private int _selectItemID;
        private int _selectItemPos;
        private int _selectItemIndex;
        private InfoUIType _downloadedInfoUIType;
        private Action _itemInfoSingleCallback;
        private event VoidDelegate _onTweenerForwardFinished;

        public UIItemFilterNew ItemFilter;
        public InfiniteListPopulator ItemPopulator;
        public UIPlayTween ItemTweener;
        public UICenterOnChild CenterOnChild;

        /// <summary>
        /// Raised after the populator's start animation finishes, not when the page's own opening
        /// tween ends.
        /// </summary>
        public event VoidDelegate TweenerForwardFinishedCB
        {
            add
            {
                _onTweenerForwardFinished += value;
            }
            remove
            {
                _onTweenerForwardFinished -= value;
            }
        }

        protected int SelectItemID
        {
            get { return _selectItemID; }
        }
        protected int SelectItemPos
        {
            get { return _selectItemPos; }
        }
        protected int SelectItemIndex
        {
            get { return _selectItemIndex; }
        }  
        protected PlayerInfo CurrentPlayer
        {
            get { return MainPlayerInfoComponent.Current.Info as PlayerInfo; }
        }
        protected BackpackContainer BackPack
        {
            get { return BasePlayerInfoMediator<ContainerMediator>.Instance.GetContainer<BackpackContainer>(_backPackName); }
        }

        /// <summary>
        /// A list placed with its inspector values (Static) keeps them; a list added to a loaded
        /// page finds its filter, populator and tween in the page's hierarchy.
        /// </summary>
        protected virtual void Awake()
        {
            if (CurInvokeType == InvokeType.Static)
            {
                return;
            }

            ItemFilter = GetComponentInChildren<UIItemFilterNew>();
            ItemPopulator = GetComponentInChildren<InfiniteListPopulator>();
            ItemTweener = GetComponent<UIPlayTween>();
        }
        /// <summary>
        /// Input stays blocked from here until OnTweenerForwardFinished. If there is no tween,
        /// PlayTweener calls that method at once, still inside Start.
        /// </summary>
        protected virtual void Start()
        {
            BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);

            PlayTweener(true, OnTweenerForwardFinished);
        }
        protected virtual void OnDestroy()
        {
            SetEvent(false);
        }

        public virtual void OnTweenerForwardFinished()
        {
            // Removes the callback that PlayTweener added, so the later reverse play does not run
            // the opening steps again.
            if (ItemTweener != null)
                ItemTweener.onFinished.Remove(new EventDelegate(OnTweenerForwardFinished));

            BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);

            // The lists must exist before OnTurnOn subscribes to the populator events that fill
            // them.
            InitField();

            OnTurnOn();
        }
        public virtual void OnTweenerReverseFinished()
        {
            if (ItemTweener != null)
                ItemTweener.onFinished.Remove(new EventDelegate(OnTweenerReverseFinished));

            ReleaseAll();

            gameObject.SetActive(false);
            Destroy(gameObject);
        }

        protected virtual void OnTurnOn()
        {
            // Registers OnTurnOff under this object's name so the state recorder can close the
            // page; OnTurnOff removes the same name.
            UIStateRecorder.Instance.Add(new UIStateRecord(name, OnTurnOff));

            ItemFilter.TurnOn(ListFilterUIType, CurFilterClickType, OnFilterButtonClicked, OnFileterChanged, CurBinaryType, SortType);

            SetEvent(true);
        }
        protected virtual void OnTurnOff()
        {
            UIStateRecorder.Instance.Remove(name);

            ItemFilter.TurnOff();

            SetEvent(false);

            // The reverse tween ends in OnTweenerReverseFinished, which releases everything and
            // destroys this object.
            PlayTweener(false, OnTweenerReverseFinished);
        }

        /// <summary>
        /// Called with false from both OnTurnOff and OnDestroy, so handlers are removed again when
        /// the object is destroyed after closing.
        /// </summary>
        protected virtual void SetEvent(bool value)
        {
            if (value)
            {
                ItemPopulator.InfiniteScrollViewInitFinishedEvent += OnInfiniteScrollViewFinished;
                ItemPopulator.InfiniteItemInitFinishedEvent += OnInfiniteListFinished;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy += OnUIBaseItemListDestroy;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnPressButtonClicked += OnUIPressButtonClicked;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnInfiniteBehaviorClicked += OnListCellClicked;
            }
            else
            {
                ItemPopulator.InfiniteScrollViewInitFinishedEvent -= OnInfiniteScrollViewFinished;
                ItemPopulator.InfiniteItemInitFinishedEvent -= OnInfiniteListFinished;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy -= OnUIBaseItemListDestroy;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnPressButtonClicked -= OnUIPressButtonClicked;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnInfiniteBehaviorClicked -= OnListCellClicked;
            }
        }

        /// <summary>
        /// GetFilterItemDataList leaves out items for which this returns false; the base version
        /// keeps every item.
        /// </summary>
        protected virtual bool IsInvalidItem(ItemBase item)
        {
            return true;
        }
        /// <summary>
        /// If any of the three lists is missing, all three are created anew; only the backpack list
        /// is cleared on every call.
        /// </summary>
        protected virtual void InitField()
        {
            if (_behaviorList == null || _filterItemList == null || _backPackList == null)
            {
                _behaviorList = new ArrayList();
                _backPackList = new List<ItemBase>();
                _filterItemList = new List<ItemBase>();
            }

            _backPackList.Clear();
        }
        /// <summary>
        /// Hook for subclasses; the base ignores cell clicks.
        /// </summary>
        protected virtual void OnListCellClicked(int index, int itemContainerPos, int itemID)
        {
        }
        /// <summary>
        /// Stores the pressed item's ID, container position and button index; the press type is not
        /// kept.
        /// </summary>
        protected virtual void OnUIPressButtonClicked(int buttonIndex, int itemID, int itemPos, int curPressType)
        {
            _selectItemID = itemID;
            _selectItemPos = itemPos;
            _selectItemIndex = buttonIndex;
        }
        /// <summary>
        /// Takes the normal closing path, so the reverse tween still plays before the object is
        /// destroyed.
        /// </summary>
        protected virtual void OnUIBaseItemListDestroy()
        {
            OnTurnOff();
        }
        /// <summary>
        /// Shows the scroll bar that matches the scroll direction; any other movement leaves the
        /// bars as they are.
        /// </summary>
        protected virtual void OnInfiniteScrollViewFinished()
        {
            switch (ItemPopulator.DraggablePanel.movement)
            {
                case UIScrollView.Movement.Horizontal:
                    ItemPopulator.DraggablePanel.horizontalScrollBar.gameObject.SetActive(true);
                    break;
                case UIScrollView.Movement.Vertical:
                    ItemPopulator.DraggablePanel.verticalScrollBar.gameObject.SetActive(true);
                    break;
            }
        }
        /// <summary>
        /// When animation is requested, input is blocked until the populator's start animation
        /// ends, then the scrollbars update and TweenerForwardFinishedCB fires. Without animation,
        /// nothing happens here.
        /// </summary>
        protected virtual void OnInfiniteListFinished(bool isPlayTweenAnimation)
        {
            if (isPlayTweenAnimation)
            {
                BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);

                ItemPopulator.PlayAnimation(TweenAnimationType.Start, delegate ()
                {
                    ItemPopulator.DraggablePanel.UpdateScrollbars(true);

                    Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);

                    if (_onTweenerForwardFinished != null)
                        _onTweenerForwardFinished.Invoke();
                });

                return;
            }
        }

        protected virtual void OnFilterButtonClicked()
        {
        }
        protected virtual void OnFileterChanged()
        {
        }

        /// <summary>
        /// Re-reads the item from the backpack container by its position and refreshes the cell's
        /// status and equip flags. itemIndex must be valid for both _filterItemList and
        /// _behaviorList.
        /// </summary>
        protected void RefreshClickedItem(int itemIndex)
        {
            ItemBase clickedItem = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem(_backPackName, _filterItemList[itemIndex].Container.ContainerPos);
            BegPageCellData itemBehavior = _behaviorList[itemIndex] as BegPageCellData;
            ItemType type = ItemDataUtility.GetItemType(clickedItem.ItemID);

            itemBehavior.ItemStatus = ItemDataUtility.GetItemStatus(clickedItem);
            // Usable items are checked for equipping through the skill mediator by ID and
            // position; other types are checked by ItemDataUtility.
            itemBehavior.IsEquipping = (type == ItemType.UsableItem)
                                                        ? BasePlayerInfoMediator<SkillMediator>.Instance.IsEquippingItem(clickedItem.ItemID, clickedItem.Container.ContainerPos)
                                                        : ItemDataUtility.IsEquipping(clickedItem);
            itemBehavior.IsSubEquipping = ItemDataUtility.IsSubEquipping(clickedItem);
            _behaviorList[itemIndex] = itemBehavior;
            _filterItemList[itemIndex] = clickedItem;

            // Replaces the first backpack entry at the same container position, so both lists hold
            // the fresh item.
            for (int i = 0; i < _backPackList.Count; i++)
            {
                if (_backPackList[i].Container.ContainerPos == clickedItem.Container.ContainerPos)
                {
                    _backPackList[i] = clickedItem;
                    break;
                }
            }
        }
        /// <summary>
        /// A null populator or null list is logged and ignored; otherwise the table is rebuilt from
        /// the given cell data.
        /// </summary>
        protected void RefreshInfiniteList(ArrayList itemList)
        {
            if (ItemPopulator == null || itemList == null)
            {
                CommonLogger.Error("[UIBaseItemList.Refresh] ItemPopulator or ItemList is null");
                return;
            }

            ItemPopulator.InitTableView(itemList, false);
        }
        /// <summary>
        /// An itemPos of -1 means there is nothing to refresh. Otherwise the first filtered item
        /// with the given source type at that position is refreshed.
        /// </summary>
        protected void RefreshLastEquipStatus(int posType, int itemPos, ItemType type)
        {
            if (itemPos == -1)
                return;

            for (int i = 0; i < _filterItemList.Count; i++)
            {
                if (_filterItemList[i].SrcType != type)
                    continue;

                if (_filterItemList[i].Container.ContainerPos == itemPos)
                {
                    RefreshClickedItem(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Refills and returns _backPackList itself, not a copy; entries that are not ItemBase
        /// become null. InitField must have run first so the list exists.
        /// </summary>
        protected List<ItemBase> CastArrayListToItemBase(ArrayList itemList)
        {
            _backPackList.Clear();

            ItemBase item = null;

            for (int i = 0; i < itemList.Count; i++)
            {
                item = itemList[i] as ItemBase;
                _backPackList.Add(itemList[i] as ItemBase);
            }

            return _backPackList;
        }
        /// <summary>
        /// A cached panel gets its callback at once, synchronously. Otherwise the prefab loads in a
        /// coroutine and the callback runs from OnItemInfoSinglePrefabCallback.
        /// </summary>
        protected void GetItemInfoUI(InfoUIType type, Action callback)
        {
            if (_itemInfo != null && _itemInfo[(int)type] != null)
            {
                callback();
                return;
            }

            // Only one pending load is tracked: a second call before the first finishes replaces
            // the stored type and callback.
            _downloadedInfoUIType = type;
            _itemInfoSingleCallback = callback;

            BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.BaseItemListLoading, 50);

            // For an InfoUIType whose value is 1, the path becomes
            // ResourcesAB/CommonUINew/ItemInfo_accessory.
            StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, OnItemInfoSinglePrefabCallback,
                                                                                    _downloadPrefabPath + _itemInfoPrefabNames[(int)type], "UI Root", true));
        }
        /// <summary>
        /// Returns the index of the first item at containerPos, or -1 when nothing matches or the
        /// list is empty.
        /// </summary>
        protected int GetPreviosSelectItemIndex(List<ItemBase> itemList, int containerPos)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                if (itemList[i].Container.ContainerPos == containerPos)
                    return i;
            }

            return -1;
        }
        protected InfoUIType GetItemInfoUIType(int itemID)
        {
            return ItemDataUtility.GetItemInfoUIType(itemID);
        }
        /// <summary>
        /// Clears both output lists, then adds a cell and its item for each kept ItemBase, so the
        /// two lists stay index-aligned. Entries of other types are skipped, and the passed-in
        /// behaviorList itself is returned.
        /// </summary>
        protected ArrayList GetFilterItemDataList(ArrayList list, ArrayList behaviorList, List<ItemBase> filterItemList)
        {
            behaviorList.Clear();
            filterItemList.Clear();

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] is ItemBase)
                {
                    ItemBase item = list[i] as ItemBase;
                    BegPageCellData behaviorData = new BegPageCellData();
                    ItemType type = ItemDataUtility.GetItemType(item.ItemID);

                    behaviorData.ItemID = item.ItemID;
                    behaviorData.ItemType = (byte)type;
                    behaviorData.ItemContainerPos = item.Container.ContainerPos;
                    behaviorData.FilterType = ItemDataUtility.GetItemFilterType(type, item.ItemID, ListType);

                    // A FilterValue of 0 shows everything; otherwise the item's filter type must
                    // share a bit with it. For example, a FilterValue of 6 keeps FilterType 4 and
                    // drops FilterType 1.
                    if (ItemFilter.FilterValue != 0)
                    {
                        if ((ItemFilter.FilterValue & behaviorData.FilterType) == 0)
                            continue;
                    }

                    // The filter test runs before this hook, and display fields are looked up only
                    // for items that pass both checks.
                    if (!IsInvalidItem(item))
                        continue;

                    behaviorData.ItemQuality = ItemDataUtility.GetItemQuality(type, item.ItemID);
                    behaviorData.ItemName = ItemDataUtility.GetItemName(item.ItemID);
                    behaviorData.ItemIcon = ItemDataUtility.GetIconSpriteName(item.ItemID);
                    behaviorData.ItemStatus = ItemDataUtility.GetItemStatus(item);
                    behaviorData.CurrentFilterUIType = (int)ListFilterUIType;
                    behaviorData.IsEquipping = (type == ItemType.UsableItem)
                                                                ? BasePlayerInfoMediator<SkillMediator>.Instance.IsEquippingItem(item.ItemID, item.Container.ContainerPos)
                                                                : ItemDataUtility.IsEquipping(item);
                    behaviorData.IsSubEquipping = ItemDataUtility.IsSubEquipping(item);
                    behaviorList.Add(behaviorData);
                    filterItemList.Add(item);
                }
            }

            return behaviorList;
        }

        /// <summary>
        /// Destroys the cached info panels for every list, clears the lists and releases the
        /// populator; ItemPopulator must be set.
        /// </summary>
        protected void ReleaseAll()
        {
            ReleaseItemInfo(_itemInfo);
            ReleaseList(_filterItemList);
            ReleaseList(_backPackList);
            ReleaseList(_behaviorList);

            _itemInfoSingleCallback = null;

            ItemPopulator.Release();
        }

        /// <summary>
        /// true plays the tween forward and false plays it in reverse. Without a tween the callback
        /// runs immediately, before this method returns.
        /// </summary>
        protected void PlayTweener(bool value, EventDelegate.Callback tweenerCallback)
        {
            if (ItemTweener == null)
            {
                tweenerCallback.Invoke();
            }
            else
            {
                ItemTweener.onFinished.Add(new EventDelegate(tweenerCallback));
                ItemTweener.Play(value);
            }
        }
        /// <summary>
        /// Requires _itemInfo to be allocated; empty slots are logged and skipped while the others
        /// are updated.
        /// </summary>
        private void SetCurrentFilterUITypeToItemInfo(OBDATEC.Common.FilterUIType type)
        {
            for (int i = 0; i < _itemInfoPrefabNames.Length; i++)
            {
                if (_itemInfo[i] == null)
                {
                    CommonLogger.Error("[UIBaseItemList.SetCurrentFilterUITypeToItemInfo] ItemInfo " + ((InfoUIType)Enum.ToObject(typeof(InfoUIType), i)).ToString() + " is null");
                    continue;
                }

                _itemInfo[i].SetCurrentFilterUIType(type);
            }
        }
        private void OnTurnOffBlockingPanel()
        {
            Zenlebex.Framework.Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
        }

        private void ReleaseList(IList list)
        {
            if (list == null)
                return;

            list.Clear();
            list = null;
        }
        /// <summary>
        /// Unity's object test treats destroyed panels as absent, so only live panels are destroyed
        /// and have their slots cleared.
        /// </summary>
        private void ReleaseItemInfo(BaseItemInfoNew[] itemInfos)
        {
            if (itemInfos == null)
                return;

            for (int i = 0; i < itemInfos.Length; i++)
            {
                if (itemInfos[i])
                {
                    Destroy(itemInfos[i].gameObject);
                    itemInfos[i] = null;
                }
            }

            itemInfos = null;
        }

        /// <summary>
        /// Runs when the prefab load ends. The loading block is lifted first, so it is also lifted
        /// on the failure paths below.
        /// </summary>
        private void OnItemInfoSinglePrefabCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.BaseItemListLoading);

            if (downloadedGameObject == null)
            {
                CommonLogger.Error("[UIBaseItemList.OnItemInfoSinglePrefabCallback] DownloadedGameObject is null");
                return;
            }

            // Allocated on the first successful load, with one slot per prefab name.
            if (_itemInfo == null)
                _itemInfo = new BaseItemInfoNew[_itemInfoPrefabNames.Length];

            BaseItemInfoNew itemInfo = downloadedGameObject.GetComponent<BaseItemInfoNew>();

            if (itemInfo == null)
            {
                CommonLogger.Error("[UIBaseItemList.OnItemInfoSinglePrefabCallback] itemInfo is null");
                return;
            }

            // Both branches store the panel in the slot of the requested type before any caller
            // callback runs, so that callback can read it from _itemInfo.
            Action callback = _itemInfoSingleCallback;

            Action inputInfoAction = delegate ()
            {
                _itemInfo[(int)_downloadedInfoUIType] = itemInfo;
            };

            if (callback == null)
                inputInfoAction();
            else
            {
                inputInfoAction();
                inputInfoAction = null;

                callback();
                callback = null;
            }
        }
    }
}
