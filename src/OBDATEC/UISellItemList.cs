/*
 * Lists the player's sellable backpack items and lets them pick items and quantities to sell. It
 * keeps the store mediator's selected list and the on-screen selection marks in step. Enabling
 * plays an intro tween behind a blocking panel; when the tween ends, the list turns on and loads
 * from the bag, leaving out equipped items. Press type 0 toggles selection and asks for a quantity
 * when the stack holds more than one. Press type 1 opens the item info view. The order number
 * shown on each cell is its position in the mediator's list, reapplied whenever the list or the
 * visible cells change.
 */
using Zenlebex.Framework;
using System;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class UISellItemList : UIBaseItemList
    {
        private static readonly string pleaseInputNumberKey = "794";

        [SerializeField]
        private UISellItemPage _sellPage;

        private static int invalidPos = -1;

        /// <summary>
        /// Holds the equipped items taken out of the bag list on each refresh, so they are not
        /// offered for sale.
        /// </summary>
        private List<ItemBase> _currentEquippingList = new List<ItemBase>();

        private int _curInfoUIType;

        /// <summary>
        /// Container position of the item being selected. It is kept across the quantity input so
        /// the callback can pass it on.
        /// </summary>
        private int _curSelectedItemPos = invalidPos;

        public void ClearSelections()
        {
            // Selected items that have no displayed cell are skipped by the null check.
            foreach (SellSelectedPack pack in BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedList)
            {
                BackPackItemBehaviorNew behavior = ItemPopulator.GetBehaviorByItemContainerPos(pack.ContainerPos) as BackPackItemBehaviorNew;
                if(behavior)
                {
                    behavior.SetSelectObjectActive(false);
                }
            }

            // The mediator's list is cleared only after the loop that walks it.
            BasePlayerInfoMediator<StoreMediator>.Instance.ClearSellingList();
        }

        public void ClickSelling()
        {
            _sellPage.ShowSellPage();
        }

        protected override void Start()
        {
            // Do nothing, because it will be turned on by other uiObjects.
        }

        protected virtual void OnEnable()
        {
            // Recycled cells get their selection marks back as the infinite list initializes them.
            ItemPopulator.OnItemInit += RefreshItem;


            this.ListFilterUIType = FilterUIType.SellItemList;
            CurFilterClickType = FilterClickType.Single;

            // Input stays blocked until OnTweenerForwardFinished lifts the panel and turns the
            // list on.
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.ALLType, 50);
            PlayTweener(true, OnTweenerForwardFinished);
            ConnectTweenEvents();
        }

        protected virtual void OnDisable()
        {
            // Disabling runs the turn-off steps directly: removing the state record, turning the
            // filter off and unsubscribing events.
            OnTurnOff();
        }

        protected override void OnDestroy()
        {
            ReleaseAll();
            base.OnDestroy();
        }

        protected override void OnTurnOn()
        {
            base.OnTurnOn();
            RefreshFromBag();
        }

        protected override void OnTurnOff()
        {
            UIStateRecorder.Instance.Remove(gameObject.name);
            ItemFilter.TurnOff();
            SetEvent(false);
        }

        public override void OnTweenerForwardFinished()
        {
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.ALLType);
            // Unhooks itself from the tween's finished list, so this handler runs once per
            // registration.
            ItemTweener.onFinished.Remove(new EventDelegate(OnTweenerForwardFinished));
            OnTurnOn();
        }

        public override void OnTweenerReverseFinished()
        {
        }

        protected override void SetEvent(bool value)
        {
            if (value)
            {
                // These pair with the removals below, which OnTurnOff triggers through
                // SetEvent(false).
                BasePlayerInfoMediator<StoreMediator>.Instance.OnSellingListChanged += RefreshSelectOrders;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked += Refresh;
            }
            else
            {
                BasePlayerInfoMediator<StoreMediator>.Instance.OnSellingListChanged -= RefreshSelectOrders;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked -= Refresh;
            }

            base.SetEvent(value);
        }

        protected override void OnUIPressButtonClicked(int buttonIndex, int itemID, int itemPos, int curPressType)
        {
            base.OnUIPressButtonClicked(buttonIndex, itemID, itemPos, curPressType);

            // Type 0 toggles sale selection and type 1 opens the info UI. Any other value runs
            // only the base handling.
            switch (curPressType)
            {
                case 0:
                    {
                        var curItem = _filterItemList[buttonIndex];
                        BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem = curItem;
                        var curBackPackItemBehaviorNew = ItemPopulator.GetBehaviorByItemDataIndex(buttonIndex) as BackPackItemBehaviorNew;
                        // An active selection marker on the cell is the test for whether the item
                        // is already selected.
                        if (curBackPackItemBehaviorNew.ItemSelectObject.activeSelf)
                        {
                            Deselect(curItem);
                        }
                        else
                        {
                            // Stored before Select, because the quantity path finishes later in
                            // InputControllerCallBack.
                            _curSelectedItemPos = itemPos;
                            Select(curItem);
                        }
                        break;
                    }
                case 1:
                    {
                        var curItem = _filterItemList[buttonIndex];
                        BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem = curItem;
                        _curInfoUIType = (int)GetItemInfoUIType(curItem.ItemID);
                        // The info panel is turned on inside the callback, once GetItemInfoUI has
                        // it ready.
                        GetItemInfoUI((InfoUIType)_curInfoUIType, () =>
                        {
                            UIBaseItemList._itemInfo[_curInfoUIType].TurnOn(curItem, false, false);
                        });
                        break;
                    }
            }
        }

        protected override void OnFilterButtonClicked()
        {
            base.OnFilterButtonClicked();
            Refresh();
        }

        protected override void OnFileterChanged()
        {
            base.OnFileterChanged();
            // Re-sorts the current filtered list, while Refresh starts from the whole bag list.
            RefreshInfiniteList(GetFilterItemDataList(ItemSortUtility.GetSortedItemData(ItemFilter.CurFilterType, _filterItemList, CurPageType), _behaviorList, _filterItemList));
        }

        protected override void OnInfiniteListFinished(bool isPlayTweenAnimation)
        {
            base.OnInfiniteListFinished(isPlayTweenAnimation);
            // Order marks are reapplied after the list is built, because cell objects may now show
            // different items.
            RefreshSelectOrders();
        }

        private void RefreshFromBag()
        {
            // The order matters: fields are reset, the bag is loaded into _backPackList, equipped
            // items are removed, and then the list is built.
            InitField();
            CastArrayListToItemBase(BackPack.GetItemList(ListType));
            RemoveEquippings();
            Refresh();
        }

        private void Refresh()
        {
            RefreshInfiniteList(GetFilterItemDataList(ItemSortUtility.GetSortedItemData(ItemFilter.CurFilterType, _backPackList, CurPageType), _behaviorList, _filterItemList));
        }

        private void Select(ItemBase item)
        {
            // Once the mediator's MaxSellCount is reached, further selections are ignored without
            // a message.
            if (BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedList.Count >= StoreMediator.MaxSellCount)
            {
                return;
            }

            // Stacks of more than one ask for a quantity; single items are added with count 1 at
            // once.
            if (item.GetItemNum() > 1)
            {
                ShowInputWindow(item);
            }
            else
            {
                AddToSellingList(item, 1, _curSelectedItemPos);
            }
        }

        private void Deselect(ItemBase item)
        {
            RemoveFromSellingList(item);
        }

        private void ShowInputWindow(ItemBase item)
        {
            var inputInfo = new InputValueInfo();
            inputInfo.Title = Localization.Get(pleaseInputNumberKey);
            inputInfo.Content = ItemDataUtility.GetItemName(item.ItemID);
            inputInfo.ItemUnitPrice = ItemDataUtility.GetItemSellSinglePrice(item.ItemID);
            // The quantity is capped by the stack size, e.g. a stack of 7 allows 1 to 7.
            inputInfo.MaxValue = item.GetItemNum();
            inputInfo.DisplayType = CenterDisplayType.CPSetSell;
            InputBaseController.Init(this, inputInfo, InputControllerCallBack);
        }

        private void InputControllerCallBack(string count)
        {
            // The item comes from the mediator's SelectItem, set at press time. int.Parse throws
            // on non-numeric text.
            AddToSellingList(BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem, int.Parse(count), _curSelectedItemPos);
        }

        private void AddToSellingList(ItemBase item, int count, int pos)
        {
            // The cell is marked only if the mediator accepts the add. The order shown is the new
            // list count, which is the item's 1-based place at the end.
            if (BasePlayerInfoMediator<StoreMediator>.Instance.AddItemToSellingList(item, count, pos))
            {
                var itemBehavior = ItemPopulator.GetBehaviorByItemDataIndex(SelectItemIndex) as BackPackItemBehaviorNew;
                SetItemSelect(itemBehavior, BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedList.Count, count);
            }
        }

        private void RemoveFromSellingList(ItemBase item)
        {
            // Only the cell at SelectItemIndex is unmarked here; other cells keep their numbers
            // until RefreshSelectOrders runs.
            BasePlayerInfoMediator<StoreMediator>.Instance.RemoveItemFromSellingList(item);

            var curBehavior = ItemPopulator.GetBehaviorByItemDataIndex(SelectItemIndex) as BackPackItemBehaviorNew;
            curBehavior.SetSelectObjectActive(false);
        }

        private void RefreshSelectOrders()
        {
            for (int i = 0; i < BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedList.Count; i++)
            {
                var curSellSelectedPack = BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedList[i];
                var curBehavior = ItemPopulator.GetBehaviorByItemContainerPos(curSellSelectedPack.ContainerPos) as BackPackItemBehaviorNew;

                // Only cells that exist and show this container position are updated, so recycled
                // cells showing other items are left alone.
                if (curBehavior && curBehavior.IsDisplayedItem(curSellSelectedPack.ContainerPos))
                {
                    // i + 1 gives a 1-based order; SetItemSelect turns it back into a 0-based one.
                    SetItemSelect(curBehavior, i + 1, curSellSelectedPack.Count);
                }
            }
        }

        private void RemoveEquippings()
        {
            _currentEquippingList.Clear();
            // Equipped items are collected first and removed in a second pass, because removing
            // from _backPackList inside its own foreach would throw.
            foreach (ItemBase curItem in _backPackList)
            {
                if (curItem is Equip)
                {
                    var curEquip = curItem as Equip;
                    if (curEquip.IsEquiping())
                    {
                        _currentEquippingList.Add(curItem);
                    }
                }
                else if (curItem is AvatarEquip)
                {
                    var curEquip = curItem as AvatarEquip;
                    if (curEquip.IsEquiping())
                    {
                        _currentEquippingList.Add(curItem);
                    }
                }
            }

            foreach (ItemBase curItem in _currentEquippingList)
            {
                _backPackList.Remove(curItem);
            }
        }

        private void SetItemSelect(BackPackItemBehaviorNew itemBehaviour, int order, int quantity)
        {
            if (itemBehaviour)
            {
                // Cells take a 0-based order, e.g. the second selected item (order 2) is passed as
                // 1. A null or destroyed behaviour is skipped.
                itemBehaviour.SetOrderAndQuantity(order - 1, quantity);
            }
        }

        private void RefreshItem(Transform item, int itemPos)
        {
            var curBackPackItemBehaviorNew = item.GetComponent<BackPackItemBehaviorNew>();
            
            // Finds the newly initialized cell's container position in the selected list and, if
            // it is there, shows its 1-based place and count.
            foreach (SellSelectedPack info in BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedList)
            {
                if (info.ContainerPos == itemPos)
                {
                    SetItemSelect(curBackPackItemBehaviorNew, BasePlayerInfoMediator<StoreMediator>.Instance.CurrentSelectedList.IndexOf(info) + 1, info.Count);
                    break;
                }
            }
        }

        private void ConnectTweenEvents()
        {
            var uiObj = GetComponent<UIObject>();
            uiObj.OnObjectReady += OnUIObjAnimationFinished;
        }

        private void OnUIObjAnimationFinished(UIObject uio)
        {
            // Passes the UIObject's ready event on to the tween as an OnFinished message.
            ItemTweener.SendMessage("OnFinished");
        }
    }
}
