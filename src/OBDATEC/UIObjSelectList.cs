/*
 * Lets the player pick material and decoration items to feed the upgrade of the equipment selected
 * in the main UI, and marks each picked cell with its order and quantity. InitList builds the
 * candidate list and seeds the selection from MaterialSelect.UpgradeRoot. Presses then add or
 * remove entries, and quantities for non-equipment items come back from an input dialog into
 * GetMaterialNum. The selection is kept in two parallel dictionaries plus the shared
 * ItemDataUtility order table, and each change is pushed to MaterialSelect.ResetText. Cell markers
 * are redrawn through ItemCellOrderOn whenever the list's cells are rebuilt.
 */
using System.Collections;
using System.Collections.Generic;
using OBDATEC.Common;
using OBDATEC.Protocol;
using UnityEngine;
using OBDATEC;
namespace OBDATEC
{
    /// <summary>
    ///   <para>通用性物质选择表格:</para>
    /// </summary>
    public class UIObjSelectList : UIBaseItemList
    {
        private const string _curPrefabPath = "ResourcesAB/CommonUINew/";
        private ItemFilterType[] _initListType = new ItemFilterType[2]
        {
            ItemFilterType.Decoration,
            ItemFilterType.Material
        };
        private int _curInfoUIType = 0;
        private UIPanel _listPanel = (UIPanel)null;
        private UIPanel _fillterBarPanel = (UIPanel)null;
        private UIPanel _popUpList = (UIPanel)null;
        /// <summary>
        /// The item being acted on, with its index in _filterItemList and its container position;
        /// GetMaterialNum reads _clickItem and _clickItemPos, so both must be set before it runs,
        /// including when it runs as the input dialog's callback.
        /// </summary>
        private ItemBase _clickItem = (ItemBase)null;
        private int _clickItemIndex;
        private int _clickItemPos;
        [HideInInspector]
        public Dictionary<ItemBase, int> MaterialDic = new Dictionary<ItemBase, int>();
        [HideInInspector]
        public Dictionary<int, int> ItemPosAndNumList = new Dictionary<int, int>();
        [HideInInspector]
        public UIObjMaterialSelect MaterialSelect = (UIObjMaterialSelect)null;
        /// <summary>
        /// Full candidate list built by InitList; the filter button re-sorts from this, not from
        /// the already filtered list.
        /// </summary>
        private List<ItemBase> _currentList = new List<ItemBase>();
        private Equip _selectEquip;
        private int _maxRepeatTime = 10000;
        private InputValueController _inputController;

        public UIObjSelectList()
        {
        }

        /// <summary>
        /// Only hides the selection markers of the currently selected positions; it does not
        /// rebuild the list.
        /// </summary>
        public void RefreahList()
        {
            this.ItemCellOrderOff();
        }

        /// <summary>
        /// Raises amounts of allowed materials, in AllowSelectByOrder order, until the equipment's
        /// exp reaches the cap for its next reforge level's LevelLimit, or the stacks run out.
        /// </summary>
        public void AutoSelectMaterial()
        {
            this._selectEquip = BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem as Equip;
            byte quality = (byte)BaseData<int, EquipData>.Data[this._selectEquip.ItemID].Quality;
            List<long> dataDictExp = EquipExpData.DataDictExp[quality];
            int reforgeNum = this._selectEquip.ReforgeNum;
            int levelLimit = BaseData<int, ReforgeData>.Data[reforgeNum + 1].LevelLimit;
            // The cap is the entry at index LevelLimit - 1 of the exp table for the equipment's
            // quality.
            long expCap = dataDictExp[levelLimit - 1];
            long enhanceExp = this._selectEquip.EnhanceExp;
            List<string> allowedIDs = new List<string>(this.MaterialSelect.AllowSelectByOrder);
            // One slot per allowed ID, so materials are later used in the order of
            // AllowSelectByOrder rather than in list order.
            UIObjSelectList.TempItemBaseCache[] slots = new UIObjSelectList.TempItemBaseCache[this.MaterialSelect.AllowSelectByOrder.Length];
            int index = 0;
            while (index < this._filterItemList.Count)
            {
                this._clickItem = this._filterItemList[index];
                this._clickItemIndex = index;
                this._clickItemPos = this._clickItem.Container.ContainerPos;
                // Only non-usable items whose ID is allowed are kept; if two stacks share an ID,
                // the later one overwrites the earlier in its slot. Slots with no matching item
                // stay null.
                if (this._clickItem.SrcType == ItemType.UnUsableItem && allowedIDs.Contains(this._clickItem.ItemID.ToString()))
                    slots[allowedIDs.IndexOf(this._clickItem.ItemID.ToString())] = new UIObjSelectList.TempItemBaseCache(this._clickItem, this._clickItemIndex, this._clickItemPos);
                ++index;
            }
            List<UIObjSelectList.TempItemBaseCache> baseCacheList = new List<UIObjSelectList.TempItemBaseCache>(slots);
            int slot = 0;
            // The first check compares only the equipment's own EnhanceExp; after the first
            // GetMaterialNum call, enhanceExp also includes every entry in MaterialDic.
            while (slot < baseCacheList.Count && enhanceExp < expCap)
            {
                if (baseCacheList[slot] != null)
                {
                    this._clickItem = baseCacheList[slot].Item;
                    this._clickItemIndex = baseCacheList[slot].Index;
                    // _clickItemPos must point at this item because GetMaterialNum uses it to find
                    // the cell and key the position dictionaries.
                    this._clickItemPos = baseCacheList[slot].Item.Container.ContainerPos;
                    if (this._clickItem.SrcType == ItemType.UnUsableItem && allowedIDs.Contains(this._clickItem.ItemID.ToString()))
                    {
                        // Each call replaces the item's amount with quantity; quantity 0 is
                        // ignored by GetMaterialNum. For example, with equipment exp 100, a cap of
                        // 250 and 40 exp per unit, the loop stops at quantity 4 (260) without
                        // reaching later slots.
                        for (int quantity = 0; quantity <= this._clickItem.GetItemNum() && enhanceExp < expCap; ++quantity)
                        {
                            this.GetMaterialNum(quantity.ToString());
                            enhanceExp = this._selectEquip.EnhanceExp + this.GetMaterialExp();
                        }
                    }
                }
                ++slot;
            }
        }

        protected override void OnTurnOn()
        {
            // InitList runs before PanelSetUp, so the list is filled before panel depths are set.
            base.OnTurnOn();
            this.InitList();
            this.PanelSetUp();
        }

        protected override void SetEvent(bool value)
        {
            // Subscribes when value is true and unsubscribes otherwise, so each turn-on should be
            // paired with a turn-off to avoid duplicate handlers on the mediator.
            if (value)
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked += new System.Action(this.OnFilterButtonClicked);
            else
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked -= new System.Action(this.OnFilterButtonClicked);
            base.SetEvent(value);
        }

        /// <summary>
        /// Press type 0 toggles the pressed item in the selection, and press type 1 opens its info
        /// UI.
        /// </summary>
        protected override void OnUIPressButtonClicked(int buttonIndex, int itemID, int itemPos, int curPressType)
        {
            this._clickItem = this._filterItemList[buttonIndex];
            this._clickItemIndex = buttonIndex;
            this._clickItemPos = itemPos;
            this._curInfoUIType = (int)this.GetItemInfoUIType(this._clickItem.ItemID);
            if (curPressType == 0)
            {
                if (!this.MaterialDic.ContainsKey(this._clickItem))
                {
                    // Equipment is always taken as a single unit, with no quantity dialog; its
                    // order is the last index after adding, so with two items already selected it
                    // gets order 2.
                    if (this._clickItem.SrcType == ItemType.Equip)
                    {
                        BackPackItemBehaviorNew cellBehavior = ItemPopulator.GetBehaviorByItemContainerPos(this._clickItemPos) as BackPackItemBehaviorNew;
                        this.ItemPosAndNumList.Add(this._clickItemPos, 1);
                        this.MaterialDic.Add(this._clickItem, 1);
                        cellBehavior.SetOrderAndQuantity(this.MaterialDic.Count - 1, 1);
                        this.MaterialSelect.ResetText(this.MaterialDic);
                    }
                    else if (this._clickItem.SrcType == ItemType.UnUsableItem)
                    {
                        InputValueInfo info = new InputValueInfo();
                        info.Content = ItemDataUtility.GetItemName(itemID);
                        info.ItemUnitPrice = 0;
                        // The dialog's upper bound is the stack size; GetMaterialNum clamps again
                        // to the same value.
                        info.MaxValue = this._clickItem.SrcType == ItemType.Equip ? 1 : this._clickItem.GetItemNum();
                        info.DisplayType = CenterDisplayType.CPSetOff;
                        // The dialog hands the entered text to GetMaterialNum, which then uses the
                        // _clickItem and _clickItemPos set above.
                        InputBaseController.Init((MonoBehaviour)this, info, new System.Action<string>(this.GetMaterialNum), (System.Action)null, InputBaseController.ControllerType.InputValue);
                    }
                }
                else
                {
                    BackPackItemBehaviorNew cellBehavior = ItemPopulator.GetBehaviorByItemContainerPos(this._clickItemPos) as BackPackItemBehaviorNew;
                    // Removing a selected item renumbers the shared order table in enumeration
                    // order. For example, orders 0, 1, 2 with the middle one removed become 0, 1.
                    if (ItemDataUtility.ItemPosToOrderAndQuantityData.ContainsKey(this._clickItemPos))
                    {
                        ItemDataUtility.ItemPosToOrderAndQuantityData.Remove(this._clickItemPos);
                        Dictionary<int, ItemDataUtility.OrderAndQuantityData>.Enumerator enumerator = ItemDataUtility.ItemPosToOrderAndQuantityData.GetEnumerator();
                        int order = 0;
                        while (enumerator.MoveNext())
                        {
                            enumerator.Current.Value.Order = order;
                            ++order;
                        }
                    }
                    // Markers are hidden while the removed position is still in ItemPosAndNumList,
                    // so its cell is cleared too; ItemCellOrderOn then redraws the rest with
                    // compacted order numbers.
                    this.ItemCellOrderOff();
                    this.ItemPosAndNumList.Remove(this._clickItemPos);
                    this.MaterialDic.Remove(this._clickItem);
                    this.ItemCellOrderOn();
                    this.MaterialSelect.ResetText(this.MaterialDic);
                }
            }
            else if (curPressType == 1)
                this.GetItemInfoUI((InfoUIType)this._curInfoUIType, (System.Action)(() =>
                {
                    // The info window for the stored UI type is opened with the pressed item once
                    // GetItemInfoUI runs this callback.
                    UIBaseItemList._itemInfo[this._curInfoUIType].TurnOn(this._clickItem, false, true);
                }));
            base.OnUIPressButtonClicked(buttonIndex, itemID, itemPos, curPressType);
        }

        protected override void OnFilterButtonClicked()
        {
            // Re-sorts from the full candidate list with the current filter, then redraws markers
            // on the new cells.
            this.RefreshInfiniteList(this.GetFilterItemDataList(ItemSortUtility.GetSortedItemData(this.ItemFilter.CurFilterType, this._currentList, this.CurPageType), this._behaviorList, this._filterItemList));
            this.ItemCellOrderOn();
            base.OnFilterButtonClicked();
        }

        /// <summary>
        /// Unlike the filter button, this sorts the current filtered list rather than the full
        /// candidate list.
        /// </summary>
        protected override void OnFileterChanged()
        {
            FilterSortType curFilterType = this.ItemFilter.CurFilterType;
            List<ItemBase> filterItemList = this._filterItemList;
            List<ItemBase> itemList = filterItemList;
            ArrayList sortedItemData = ItemSortUtility.GetSortedItemData(curFilterType, itemList, this.CurPageType);
            ArrayList behaviorList = this._behaviorList;
            List<ItemBase> finalItemList = this._filterItemList;
            ArrayList filterItemDataList = this.GetFilterItemDataList(sortedItemData, behaviorList, finalItemList);
            this.RefreshInfiniteList(filterItemDataList);
            this.ItemCellOrderOn();
            base.OnFileterChanged();
        }

        protected override void OnUIBaseItemListDestroy()
        {
            // Hides markers before the base teardown so cells don't keep selection marks.
            this.ItemCellOrderOff();
            base.OnUIBaseItemListDestroy();
        }

        protected override void OnInfiniteListFinished(bool isPlayTweenAnimation)
        {
            // Cells exist only after the infinite list finishes, so markers are reapplied here.
            this.ItemCellOrderOn();
            base.OnInfiniteListFinished(isPlayTweenAnimation);
        }

        /// <summary>
        /// Stacks the panels so the popup list (33) sits above the filter bar (32), which sits
        /// above the scroll view (31). Each child lookup is guarded, so a missing child just skips
        /// that panel.
        /// </summary>
        private void PanelSetUp()
        {
            if ((bool)base.transform.FindChild("ItemList") && (bool)base.transform.FindChild("ItemList").FindChild("ItemFilter"))
            {
                this._fillterBarPanel = base.transform.FindChild("ItemList").FindChild("ItemFilter").GetComponent<UIPanel>();
                if ((bool)this._fillterBarPanel)
                    this._fillterBarPanel.depth = 32;
                if ((bool)base.transform.FindChild("ItemList").FindChild("ItemFilter").Find("Popup List"))
                {
                    this._popUpList = base.transform.FindChild("ItemList").FindChild("ItemFilter").Find("Popup List").GetComponent<UIPanel>();
                    if ((bool)this._popUpList)
                        this._popUpList.depth = 33;
                }
            }
            // A missing scroll view stops setup here; filter panels set above are kept.
            if (!(bool)base.transform.FindChild("ItemList") || !(bool)base.transform.FindChild("ItemList").FindChild("ItemScrollView"))
                return;
            this._listPanel = base.transform.FindChild("ItemList").FindChild("ItemScrollView").GetComponent<UIPanel>();
            if (!(bool)this._listPanel)
                return;
            this._listPanel.depth = 31;
        }

        private void InitList()
        {
            List<ItemBase> itemBaseList = new List<ItemBase>();
            itemBaseList.Clear();
            // The selection starts as copies of the UpgradeRoot dictionaries, so adding or
            // removing entries here does not change those dictionaries themselves.
            this.MaterialDic = new Dictionary<ItemBase, int>((IDictionary<ItemBase, int>)this.MaterialSelect.UpgradeRoot.CurrentItemDic);
            this.ItemPosAndNumList = new Dictionary<int, int>((IDictionary<int, int>)this.MaterialSelect.UpgradeRoot.CurrentPosList);
            this._backPackList.Clear();
            // Material items come first and decoration items are appended; the final order comes
            // from the sort below.
            List<ItemBase> itemList = new List<ItemBase>(this.CastArrayListToItemBase(BackPack.GetItemList(ItemFilterType.Material)));
            using (List<ItemBase>.Enumerator enumerator = this.CastArrayListToItemBase(BackPack.GetItemList(ItemFilterType.Decoration)).GetEnumerator())
            {
                while (enumerator.MoveNext())
                    itemList.Add(enumerator.Current);
            }
            using (List<ItemBase>.Enumerator enumerator = itemList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ItemBase item = enumerator.Current;
                    // The equipment being upgraded is excluded by reference, and equipment
                    // currently worn is skipped.
                    if (item != BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem)
                    {
                        if (item.SrcType == ItemType.Equip)
                        {
                            Equip equip = item as Equip;
                            if (!equip.IsEquiping())
                                itemBaseList.Add(item);
                        }
                        else
                            itemBaseList.Add(item);
                    }
                }
            }
            this._currentList.Clear();
            this._currentList = itemBaseList;
            // Fills _filterItemList and the behaviour list, then rebuilds the infinite list, which
            // leads to OnInfiniteListFinished redrawing markers.
            ArrayList filterItemDataList = this.GetFilterItemDataList(ItemSortUtility.GetSortedItemData(this.ItemFilter.CurFilterType, itemBaseList, this.CurPageType), this._behaviorList, this._filterItemList);
            this.RefreshInfiniteList(filterItemDataList);
        }

        /// <summary>
        /// Sets the amount for _clickItem from the dialog's text. int.Parse throws on non-numeric
        /// text, zero or negative values do nothing, and values above the stack size are clamped.
        /// </summary>
        private void GetMaterialNum(string value)
        {
            int amount = int.Parse(value);
            if (amount <= 0)
                return;
            BackPackItemBehaviorNew cellBehavior = ItemPopulator.GetBehaviorByItemContainerPos(this._clickItemPos) as BackPackItemBehaviorNew;
            if (amount > this._clickItem.GetItemNum())
                amount = this._clickItem.GetItemNum();
            // Count before any change; a new entry takes it as its order, so with three items
            // already selected the new one gets order 3.
            int count = this.MaterialDic.Count;
            if (this.MaterialDic.ContainsKey(this._clickItem))
            {
                int index = count - 1;
                this.MaterialDic[this._clickItem] = amount;
                this.ItemPosAndNumList[this._clickItemPos] = amount;
                // For an existing entry the shared table gets order count - 1, while the cell
                // keeps the order it already shows, read back from OrderNumberData.
                ItemDataUtility.ItemPosToOrderAndQuantityData[this._clickItemPos] = new ItemDataUtility.OrderAndQuantityData(index, amount);
                // The cell may be null when its position is not currently shown; the dictionaries
                // are updated anyway.
                if (cellBehavior != null)
                {
                    int orderNumberData = cellBehavior.OrderNumberData;
                    cellBehavior.UpgradeSetOrderAndQuantity(orderNumberData, amount);
                }
            }
            else
            {
                this.ItemPosAndNumList.Add(this._clickItemPos, amount);
                this.MaterialDic.Add(this._clickItem, amount);
                ItemDataUtility.ItemPosToOrderAndQuantityData[this._clickItemPos] = new ItemDataUtility.OrderAndQuantityData(count, amount);
                if (cellBehavior != null)
                    cellBehavior.UpgradeSetOrderAndQuantity(count, amount);
            }
            this.MaterialSelect.ResetText(this.MaterialDic);
        }

        /// <summary>
        /// Order numbers follow the enumeration order of ItemPosAndNumList, starting at 0. A
        /// position with no visible cell still uses up a number, so the numbering does not shift on
        /// scroll.
        /// </summary>
        private void ItemCellOrderOn()
        {
            int cellOrder = 0;
            using (Dictionary<int, int>.Enumerator enumerator = this.ItemPosAndNumList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<int, int> entry = enumerator.Current;
                    BackPackItemBehaviorNew cellBehavior = ItemPopulator.GetBehaviorByItemContainerPos(entry.Key) as BackPackItemBehaviorNew;
                    if (cellBehavior)
                        cellBehavior.SetOrderAndQuantityUpgradeList(cellOrder, entry.Value);
                    ++cellOrder;
                }
            }
        }

        /// <summary>
        /// Only turns markers off; ItemPosAndNumList and the shared order table are left unchanged.
        /// </summary>
        private void ItemCellOrderOff()
        {
            using (Dictionary<int, int>.Enumerator enumerator = this.ItemPosAndNumList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<int, int> entry = enumerator.Current;
                    BackPackItemBehaviorNew cellBehavior = ItemPopulator.GetBehaviorByItemContainerPos(entry.Key) as BackPackItemBehaviorNew;
                    if (cellBehavior)
                        cellBehavior.SetSelectObjectActive(false);
                }
            }
        }

        /// <summary>
        /// Sums the exp of every selected entry. Equipment gives a fixed AccessoryEXP value by
        /// quality, whatever its amount, and qualities outside 1 to 5 or missing data add nothing.
        /// Other items give their per-unit EnhanceExp times the amount, so 3 units at 40 give 120.
        /// </summary>
        private long GetMaterialExp()
        {
            long totalExp = 0;
            using (Dictionary<ItemBase, int>.Enumerator enumerator = this.MaterialDic.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<ItemBase, int> entry = enumerator.Current;
                    ItemBase material = entry.Key;
                    int selectedAmount = entry.Value;
                    switch (material.SrcType)
                    {
                        case ItemType.Equip:
                            Equip equip = (Equip)material;
                            if (BaseData<string, Constant>.Data.ContainsKey("AccessoryEXP") && BaseData<int, EquipData>.Data.ContainsKey(equip.ItemID))
                            {
                                switch (BaseData<int, EquipData>.Data[equip.ItemID].Quality)
                                {
                                    case 1:
                                        totalExp += BaseData<string, Constant>.Data["AccessoryEXP"].Value01;
                                        break;
                                    case 2:
                                        totalExp += BaseData<string, Constant>.Data["AccessoryEXP"].Value02;
                                        break;
                                    case 3:
                                        totalExp += BaseData<string, Constant>.Data["AccessoryEXP"].Value03;
                                        break;
                                    case 4:
                                        totalExp += BaseData<string, Constant>.Data["AccessoryEXP"].Value04;
                                        break;
                                    case 5:
                                        totalExp += BaseData<string, Constant>.Data["AccessoryEXP"].Value05;
                                        break;
                                }
                                break;
                            }
                            break;
                        case ItemType.UsableItem:
                            Item usableItem = (Item)material;
                            long enhanceExp1 = BaseData<int, UsableItemData>.Data[usableItem.ItemID].EnhanceExp;
                            totalExp += enhanceExp1 * selectedAmount;
                            break;
                        case ItemType.UnUsableItem:
                            UnUsableltem unUsableItem = (UnUsableltem)material;
                            long enhanceExp2 = BaseData<int, UnUsableItemData>.Data[unUsableItem.ItemID].EnhanceExp;
                            totalExp += enhanceExp2 * selectedAmount;
                            break;
                    }
                }
            }
            return totalExp;
        }

        /// <summary>
        /// Snapshot of a matched item for AutoSelectMaterial: the item, its index in
        /// _filterItemList and its container position at scan time.
        /// </summary>
        private class TempItemBaseCache
        {
            public ItemBase Item;
            public int Index;
            public int ItemPos;

            public TempItemBaseCache(ItemBase item, int index, int itemPos)
            {
                this.Item = item;
                this.Index = index;
                this.ItemPos = itemPos;
            }
        }
    }
}
