/*
 * Shows the bag's items as a scrolling grid and keeps that grid in step with bag, equipment,
 * avatar and item-slot changes. Turning on, the filter button and the mediator's "all" button each
 * re-sort and re-filter, then pass the result to RefreshInfiniteList. SetEvent subscribes this
 * list to mediator callbacks. The equip, avatar and slot handlers refresh the selected item and
 * the last equip status, then rebuild the table through InitTableView. Pressing an item stores its
 * info-panel type in _clikedUIType, and later callbacks use that value to pick the panel to
 * update. For accessories the press also stores the two items being compared in _equipCurr and
 * _equipPrev.
 */
using System;
using Zenlebex.Framework.Logging;
using OBDATEC.Common;
using OBDATEC.Protocol;
using UnityEngine;
using UnityUI = UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    /// <summary>
    /// Specialises the base item list with a bag-page layout and with handlers for equip, avatar,
    /// slot and bag-content events.
    /// </summary>
    public class UIObjItemList : UIBaseItemList
    {
        /// <summary>
        /// Index into _itemInfo for the panel opened by the last item press. It is set in
        /// OnUIPressButtonClicked and read by the avatar and remove callbacks.
        /// </summary>
        private int _clikedUIType;
        /// <summary>
        /// Item already equipped in the slot that the pressed accessory would use. It is null when
        /// that slot is empty, and the equip callback then keeps the current selection.
        /// </summary>
        private Equip _equipPrev;
        /// <summary>
        /// Accessory that was pressed, taken from _filterItemList at press time.
        /// </summary>
        private Equip _equipCurr;

        /// <summary>
        /// Re-reads the bag for ListType before the sort-filter-refresh chain, so the grid shows
        /// the bag's contents at the moment the list turns on.
        /// </summary>
        protected override void OnTurnOn()
        {
            base.OnTurnOn();

            this.CastArrayListToItemBase(BackPack.GetItemList(this.ListType));
            RefreshInfiniteList(GetFilterItemDataList(ItemSortUtility.GetSortedItemData(this.ItemFilter.CurFilterType, _backPackList, CurPageType), _behaviorList, _filterItemList));
        }

        /// <summary>
        /// The bag-page layout is applied only in BegPage mode. The local position and base.Start
        /// run for every list type, and base.Start runs after the layout changes.
        /// </summary>
        protected override void Start()
        {
            if (this.ListFilterUIType == FilterUIType.BegPage)
            {
                var scrollView = GetComponentInChildren<InfiniteScrollView>();
                if (scrollView)
                {
                    // Slows the scroll wheel and sets the drag momentum for the bag page's larger
                    // grid.
                    scrollView.scrollWheelFactor = 0.5f;
                    scrollView.momentumAmount = 25f;

                    var verticalBar = scrollView.GetViewScrollBar();
                    if (verticalBar)
                    {
                        // Moves the vertical scroll bar down to match the taller bag-page panel.
                        verticalBar.transform.localPosition = new Vector3(0, -295, 0);
                    }
                }

                ItemPopulator = GetComponentInChildren<InfiniteListPopulator>();
                if (ItemPopulator)
                {
                    ItemPopulator.transform.localPosition = new Vector3(ItemPopulator.transform.localPosition.x, 18, 0);
                    // Lays the grid out four items per row. The clip region is NGUI's centre (7,
                    // -69) and size 916 x 474, so it shows the taller panel.
                    ItemPopulator.Table.columns = 4;
                    ItemPopulator.DraggablePanel.panel.baseClipRegion = new Vector4(7, -69, 916, 474);
                }

                // The true argument also collects targets on inactive children, so hidden
                // backgrounds get resized as well.
                var bgSyncTargest = GetComponentsInChildren<UIGetComponentTarget>(true);
                for (int i = 0; i < bgSyncTargest.Length; i++)
                {
                    // Only targets marked as NGUI sprites are resized; other target types are
                    // skipped.
                    if (bgSyncTargest[i].Type != OBDATEC.UIGetComponentTarget.TargetType.NGUISprite)
                    {
                        continue;
                    }

                    var uiSprite = bgSyncTargest[i].GetComponent<UISprite>();
                    if (uiSprite == null)
                    {
                        // A target marked as a sprite but with no UISprite is logged and skipped,
                        // so the remaining targets are still resized.
                        CommonLogger.Error("[UIObjItemList.Start] backgroundTargets index [" + i + "] not contain [UISprite]");
                        continue;
                    }

                    // Sets each background sprite to the taller bag-page height.
                    uiSprite.height = 545;
                }
            }

            transform.localPosition = new Vector3(0, 10, 0);

            base.Start();
        }

        /// <summary>
        /// Adds handlers when value is true and removes the same six when false. The two lists must
        /// stay paired, or a handler would stay attached to the mediator after the list turns off.
        /// </summary>
        protected override void SetEvent(bool value)
        {
            if (value)
            {
                BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallbackNew += RemoveItemCallback;
                BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback += AddItemCallback;
                BasePlayerInfoMediator<AvatarMediator>.Instance.OnAvatarEquipSlotUpdateCallback += OnSlotUpdateCallback;
                BasePlayerInfoMediator<EquipMediator>.Instance.OnEquipSlotUpdateIncludeItemPosCallback += OnEquipSlotUpdateCallback;
                BasePlayerInfoMediator<SkillMediator>.Instance.OnItemSlotPosChangedCallback += OnSlotItemPosChange;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked += OnItemListAllButtonClicked;
            }
            else {
                BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallbackNew -= RemoveItemCallback;
                BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback -= AddItemCallback;
                BasePlayerInfoMediator<AvatarMediator>.Instance.OnAvatarEquipSlotUpdateCallback -= OnSlotUpdateCallback;
                BasePlayerInfoMediator<EquipMediator>.Instance.OnEquipSlotUpdateIncludeItemPosCallback -= OnEquipSlotUpdateCallback;
                BasePlayerInfoMediator<SkillMediator>.Instance.OnItemSlotPosChangedCallback -= OnSlotItemPosChange;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked -= OnItemListAllButtonClicked;
            }

            base.SetEvent(value);
        }

        /// <summary>
        /// Only press type 0 opens an item's info panel. For any other type nothing runs, not even
        /// the base handler. For type 0 the base handler runs through callback, after the info
        /// panel has been set up.
        /// </summary>
        protected override void OnUIPressButtonClicked(int buttonIndex, int itemID, int itemPos, int curPressType)
        {
            Action callback = () =>
            {
                base.OnUIPressButtonClicked(buttonIndex, itemID, itemPos, curPressType);
            };

            if (curPressType == 0)
            {
                // buttonIndex indexes the filtered list that is on screen, not the whole bag.
                ItemBase item = _filterItemList[buttonIndex];
                BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem = item;
                _clikedUIType = (int)GetItemInfoUIType(item.ItemID);

                // Handed to GetItemInfoUI, which receives the panel type together with this step.
                Action resetFunc = () =>
                {
                    if (_clikedUIType == (int)InfoUIType.Accessory)
                    {
                        // The accessory panel is hidden, and the comparison controller is given
                        // both items plus callback, so the base press handling runs from there.
                        var accessory = _itemInfo[(int)InfoUIType.Accessory] as AccessoryItemInfo;
                        accessory.gameObject.SetActive(false);

                        _equipCurr = _filterItemList[buttonIndex] as Equip;
                        // Finds the equip slot type that fits this item ID, then the item
                        // currently worn in that slot.
                        _equipPrev = BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos(BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipPosTypeByItemID(itemID));
                        AccessoryComparedController.DownloadInstance(itemID, CurrentPlayer.PlayerClass, _equipCurr, _equipPrev, this, accessory, callback);
                    }
                    else
                    {
                        // Panels other than accessories open directly with the item, then the base
                        // handler runs at once.
                        _itemInfo[_clikedUIType].TurnOn(item);
                        callback();
                    }
                };
                GetItemInfoUI((InfoUIType)_clikedUIType, resetFunc);
            }
        }

        /// <summary>
        /// Sorts from the full bag list (_backPackList), so changing the filter starts again from
        /// every bag item.
        /// </summary>
        protected override void OnFilterButtonClicked()
        {
            RefreshInfiniteList(GetFilterItemDataList(ItemSortUtility.GetSortedItemData(this.ItemFilter.CurFilterType, _backPackList, CurPageType), _behaviorList, _filterItemList));
            base.OnFilterButtonClicked();
        }

        /// <summary>
        /// Sorts _filterItemList, the already-filtered set, and writes the result back into the
        /// same list. Unlike the button and "all" paths, it does not start from the full bag.
        /// </summary>
        protected override void OnFileterChanged()
        {
            RefreshInfiniteList(GetFilterItemDataList(ItemSortUtility.GetSortedItemData(this.ItemFilter.CurFilterType, _filterItemList, CurPageType), _behaviorList, _filterItemList));
            base.OnFileterChanged();
        }

        /// <summary>
        /// Runs the same full-bag sort and filter as the filter button, without the base filter
        /// handling. AddItemCallback reuses it.
        /// </summary>
        private void OnItemListAllButtonClicked()
        {
            RefreshInfiniteList(GetFilterItemDataList(ItemSortUtility.GetSortedItemData(this.ItemFilter.CurFilterType, _backPackList, CurPageType), _behaviorList, _filterItemList));
        }

        private void OnEquipSlotUpdateCallback(EquipPosType posType, EquipOperation operation, int itemPos)
        {
            // When the accessory panel exists, it is told whether the pressed accessory is now
            // equipped, and to update its drop button.
            if (_itemInfo != null && _itemInfo[(int)InfoUIType.Accessory] != null)
            {
                var data = new AccessoryInfoData();
                data.IsEquipping = _equipCurr.IsEquiping();
                data.IsUpdateDropBtn = true;
                _itemInfo[(int)InfoUIType.Accessory].OnInfoUpdate(data);
            }

            // The selection stays put when nothing was worn before or when equipping. When
            // unequipping with a previous item, the selection moves to the row holding the
            // previous item's container position.
            RefreshClickedItem(_equipPrev == null ? SelectItemIndex : operation == EquipOperation.On
                ? SelectItemIndex
                : GetPreviosSelectItemIndex(_filterItemList, _equipPrev.Container.ContainerPos));

            // The list entry whose equip mark must change: none (-1) without a previous item. On
            // equip it is the previous item's position, because that item was taken off. On
            // unequip it is the pressed item's position. For example, equipping ring B over ring A
            // at position 7 passes 7.
            RefreshLastEquipStatus((int)posType, _equipPrev == null ? -1 : operation == EquipOperation.On ? _equipPrev.Container.ContainerPos : _equipCurr.Container.ContainerPos, ItemType.Equip);
            // Rebuilds the table, passing SelectItemIndex - 1 as its start index.
            ItemPopulator.InitTableView(_behaviorList, SelectItemIndex - 1, 0, "RepositionListNotUseTableReposition");
        }

        /// <summary>
        /// Position changes in item slots clear the old position's mark as a usable item. -1 is
        /// passed as the position type because usable items have no equip slot.
        /// </summary>
        private void OnSlotItemPosChange(int itemID, int itemPos, int itemPosPrev)
        {
            RefreshClickedItem(SelectItemIndex);
            RefreshLastEquipStatus(-1, itemPosPrev, ItemType.UsableItem);
            ItemPopulator.InitTableView(_behaviorList, SelectItemIndex - 1, 0, "RepositionListNotUseTableReposition");
        }

        /// <summary>
        /// itemPrevPosArray must hold at least two entries: the previous positions of the avatar
        /// item and of its paired item. Both get their equip mark refreshed.
        /// </summary>
        private void OnSlotUpdateCallback(int avatarPosType, int operation, int[] itemPrevPosArray)
        {
            int posPrev = itemPrevPosArray[0];
            int posPrevPair = itemPrevPosArray[1];

            RefreshClickedItem(SelectItemIndex);
            RefreshLastEquipStatus(avatarPosType, posPrev, ItemType.Avatar);
            RefreshLastEquipStatus(avatarPosType, posPrevPair, ItemType.Avatar);
            ItemPopulator.InitTableView(_behaviorList, SelectItemIndex - 1, 0, "RepositionListNotUseTableReposition");

            // Reads the selected item again from the bag by its container position, so the avatar
            // panel shows the equip state after the update.
            AvatarEquip avatarEquip = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem(_backPackName, _filterItemList[SelectItemIndex].Container.ContainerPos) as AvatarEquip;
            _itemInfo[_clikedUIType].OnInfoUpdate(new AvatarInfoData(avatarEquip.IsEquiping(), operation));
        }

        /// <summary>
        /// An item the bag receives while the list is open (a pick-up, a grant) joins the list
        /// before its item slot, if any, is reported.
        /// </summary>
        private void AddItemCallback()
        {
            // Re-reads the bag, then reuses the "all" path, so the new item appears under a
            // full-bag sort rather than only in a narrowed list.
            CastArrayListToItemBase(BackPack.GetItemList(ListType));
            OnItemListAllButtonClicked();
        }

        /// <summary>
        /// Two outcomes. When the stack is used up, its row leaves the grid (for example itemNum 3
        /// with dropNum 3). Otherwise the row stays and shows the remaining count (for example
        /// itemNum 5 with dropNum 2).
        /// </summary>
        private void RemoveItemCallback(int itemID, int itemNum, int dropNum)
        {
            // 若丟棄數量為0 或 丟棄數量等於玩家物品欄擁有數，則刪除該物品並刷新資料
            if (dropNum == 0 || itemNum <= dropNum)
            {
                // _behaviorList and _filterItemList are indexed in parallel, so the same index is
                // removed from both to keep rows and items aligned.
                _behaviorList.RemoveAt(SelectItemIndex);
                _filterItemList.RemoveAt(SelectItemIndex);

                // The panel gets the counts before the bag is re-read and the table is rebuilt,
                // and the method returns without the partial-drop steps below.
                _itemInfo[_clikedUIType].OnInfoUpdate(new StackableInfoData(itemID, itemNum, dropNum));
                CastArrayListToItemBase(BackPack.GetItemList(ListType));
                ItemPopulator.InitTableView(_behaviorList, SelectItemIndex - 1, 0, "RepositionListNotUseTableReposition");
                return;
            }
            else
            {
                RefreshClickedItem(SelectItemIndex);
            }

            // On a partial drop, panel 0 reopens with the still-selected item, then the clicked
            // panel receives the new counts.
            _itemInfo[0].TurnOn(_filterItemList[SelectItemIndex]);
            _itemInfo[_clikedUIType].OnInfoUpdate(new StackableInfoData(itemID, itemNum, dropNum));
            ItemPopulator.InitTableView(_behaviorList, SelectItemIndex - 1, 0, "RepositionListNotUseTableReposition");
        }
    }
}
