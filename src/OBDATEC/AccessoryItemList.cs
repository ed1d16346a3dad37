/*
 * The backpack list page for accessories. On turn-on it loads the backpack items of ListType,
 * sorts and filters them, and fills the infinite list. A short press loads the accessory info
 * panel and hands the pressed item to AccessoryComparedController, keeping the pressed item in
 * _equipCurr and the slot's current item in _equipPrev. The equip mediator's slot-update event
 * then refreshes the info panel, the selection and the equipped marker. SetEvent adds or removes
 * both handlers.
 */
using UnityEngine;
using System.Collections;
using Protocol = OBDATEC.Protocol;
using System.Collections.Generic;

namespace OBDATEC
{
    public class AccessoryItemList : UIBaseItemList
    {
        private AccessoryComparedController _comparedController;
        private Protocol.Equip _equipPrev;
        private Protocol.Equip _equipCurr;

        protected override void OnTurnOn()
        {
            base.OnTurnOn();
            CastArrayListToItemBase(BackPack.GetItemList(ListType));
            RefreshInfiniteList(GetRefreshItemList(_backPackList));
        }

        protected override void OnTurnOff()
        {
            base.OnTurnOff();
        }

        protected override void SetEvent(bool value)
        {
            if (value)
            {
                BasePlayerInfoMediator<EquipMediator>.Instance.OnEquipSlotUpdateIncludeItemPosCallback += OnEquipSlotUpdateCallback;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked += OnItemListAllButtonClicked;
            }
            else
            {
                BasePlayerInfoMediator<EquipMediator>.Instance.OnEquipSlotUpdateIncludeItemPosCallback -= OnEquipSlotUpdateCallback;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked -= OnItemListAllButtonClicked;
            }
            base.SetEvent(value);
        }

        /// <summary>
        /// The filter button rebuilds the list from the full backpack list, while a filter change
        /// rebuilds it from _filterItemList.
        /// </summary>
        protected override void OnFilterButtonClicked()
        {
            RefreshInfiniteList(GetRefreshItemList(_backPackList));
            base.OnFileterChanged();
        }

        protected override void OnFileterChanged()
        {
            RefreshInfiniteList(GetRefreshItemList(_filterItemList));
            base.OnFileterChanged();
        }

        protected override void OnUIPressButtonClicked(int buttonIndex, int itemID, int itemPos, int curPressType)
        {
            // The base press handling is wrapped in callback so that it runs only after
            // DownloadInstance has opened the info or compare UI.
            System.Action callback = () => { base.OnUIPressButtonClicked(buttonIndex, itemID, itemPos, curPressType); };
            System.Action downloadCallback = () =>
            {
                AccessoryItemInfo infoUI = UIBaseItemList._itemInfo[(int)InfoUIType.Accessory] as AccessoryItemInfo;
                // The info panel is hidden first; DownloadInstance turns it on again only for an
                // equipped item or an empty slot.
                infoUI.gameObject.SetActive(false);
                // Any press type other than Short leaves the panel hidden and never runs the base
                // handler.
                if (curPressType == (int)UIPressButton.ActionType.Short)
                {
                    // buttonIndex indexes the filtered list; the as-cast gives null when the entry
                    // is not an Equip.
                    _equipCurr = _filterItemList[buttonIndex] as Protocol.Equip;
                    _equipPrev = BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos(BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipPosTypeByItemID(itemID));
                    AccessoryComparedController.DownloadInstance(itemID, CurrentPlayer.PlayerClass, _equipCurr, _equipPrev, this, infoUI, callback);
                }
            };
            GetItemInfoUI(InfoUIType.Accessory, downloadCallback);
        }

        private void OnEquipSlotUpdateCallback(EquipPosType posType, Protocol.EquipOperation operation, int itemPos)
        {
            // The info panel is updated only when it exists and an item has been pressed; the drop
            // button is left as it is.
            if (UIBaseItemList._itemInfo != null && UIBaseItemList._itemInfo[(int)InfoUIType.Accessory] != null && _equipCurr != null)
            {
                AccessoryInfoData param = new AccessoryInfoData();
                param.IsEquipping = _equipCurr.IsEquiping();
                param.IsUpdateDropBtn = false;
                UIBaseItemList._itemInfo[(int)InfoUIType.Accessory].OnInfoUpdate(param);
            }
            // With no previous equip, or on an equip operation, the selection stays put. Otherwise
            // it moves to the previous equip's entry, found by its container position in the
            // filtered list.
            RefreshClickedItem(_equipPrev == null ? SelectItemIndex : operation == Protocol.EquipOperation.On ? SelectItemIndex : GetPreviosSelectItemIndex(_filterItemList, _equipPrev.Container.ContainerPos));

            // The equipped-marker position is -1 with no previous equip, the previous item's
            // position on an equip operation, and the pressed item's position otherwise.
            RefreshLastEquipStatus((int)posType, _equipPrev == null ? -1 : operation == Protocol.EquipOperation.On ? _equipPrev.Container.ContainerPos : _equipCurr.Container.ContainerPos, Protocol.ItemType.Equip);

            ItemPopulator.InitTableView(_behaviorList, SelectItemIndex - 1, 0, "RepositionListNotUseTableReposition");
        }

        ArrayList GetRefreshItemList(List<Protocol.ItemBase> itemList) {
            // The list is sorted by the current filter type and page, then filtered through
            // _behaviorList and _filterItemList.
            ArrayList itemInfoList = ItemSortUtility.GetSortedItemData(this.ItemFilter.CurFilterType, itemList, CurPageType);

            itemInfoList = GetFilterItemDataList(itemInfoList, _behaviorList, _filterItemList);

            return itemInfoList;
        }

        #region UIEvent

        private void OnItemListAllButtonClicked()
        {
            // The "all" button rebuilds the list from the full backpack list, like the filter
            // button.
            RefreshInfiniteList(GetRefreshItemList(_backPackList));
        }

        #endregion
    }
}
