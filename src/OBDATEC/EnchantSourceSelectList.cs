/*
 * Lists the bag items that can be picked on the enchant selection page. Turning on copies the
 * backpack items of ListType into _filterItemList, refreshes the list and opens the filter bar
 * with callbacks into this class. A press on a row stores the item as the mediator's SelectItem,
 * which EnchantRoot later reads, and sends it to either the confirm panel or the check panel.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Protocol;

namespace OBDATEC {
  public class EnchantSourceSelectList : UIBaseItemList {
    [HideInInspector] public EnchantRoot Root;

    private int _curInfoUIType;
    private ItemBase _originalItem;
    private int _selectItemIndex;
    private UIPanel _listPanel;
    private UIPanel _fillterBarPanel;
    private UIPanel _popUpList;

    #region Common

    override protected void OnTurnOn() {
      // The copy taken here is the set that row presses index into and that OnFileterChanged
      // re-sorts.
      _filterItemList = new List<ItemBase>(CastArrayListToItemBase(BackPack.GetItemList(ListType)));
      OnFilterButtonClicked();

      // StartFilter
      ItemFilter.TurnOn(ListFilterUIType, CurFilterClickType, OnFilterButtonClicked, OnFileterChanged, CurBinaryType, SortType);

      SetEvent(true);
    }

    override protected void OnTurnOff() {
      ItemFilter.TurnOff();
      SetEvent(false);

      // EndFilter
      base.OnTurnOff();
    }

    /// <summary>
    /// Adds and removes the same handler, so each turn-on is paired with one turn-off and the
    /// handler is never doubled.
    /// </summary>
    override protected void SetEvent(bool value) {
      if (value) {
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked += OnFilterButtonClicked;
      } else {
        BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked -= OnFilterButtonClicked;
      }

      base.SetEvent(value);
    }
    #endregion

    #region Item Events

    /// <summary>
    /// buttonIndex is used directly as an index into _filterItemList, so it must be a valid
    /// position in that list. Press type 0 opens the confirm panel and type 1 the check panel; any
    /// other type only reaches the base handler.
    /// </summary>
    override protected void OnUIPressButtonClicked(int buttonIndex, int itemID, int itemPos, int curPressType) {
      if (curPressType == 0) {
        var targetItem = _filterItemList[buttonIndex];
        _originalItem = targetItem;
        BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem = targetItem;
        _selectItemIndex = buttonIndex;
        _curInfoUIType = (int)GetItemInfoUIType(targetItem.ItemID);
        Root.SetUpConfrim(targetItem);
      } else if (curPressType == 1) {
        var targetItem = _filterItemList[buttonIndex];
        _originalItem = targetItem;
        BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem = targetItem;
        _selectItemIndex = buttonIndex;
        _curInfoUIType = (int)GetItemInfoUIType(targetItem.ItemID);
        Root.SetUpSourceSelect(targetItem);
      }

      base.OnUIPressButtonClicked(buttonIndex, itemID, itemPos, curPressType);
    }

    /// <summary>
    /// Destroying the list runs the full turn-off path, so the filter bar and event handlers are
    /// released.
    /// </summary>
    override protected void OnUIBaseItemListDestroy() { OnTurnOff(); }
    #endregion

    override protected void OnFilterButtonClicked() {
      // Sorts the full _backPackList for the current filter, while _filterItemList decides which
      // entries are shown.
      RefreshInfiniteList(GetFilterItemDataList(ItemSortUtility.GetSortedItemData(ItemFilter.CurFilterType, _backPackList, CurPageType), _behaviorList, _filterItemList));

      base.OnFilterButtonClicked();
    }

    override protected void OnFileterChanged() {
      // Re-sorts only the current _filterItemList instead of the full backpack.
      RefreshInfiniteList(GetFilterItemDataList(ItemSortUtility.GetSortedItemData(ItemFilter.CurFilterType, _filterItemList, CurPageType), _behaviorList, _filterItemList));

      base.OnFilterButtonClicked();
    }

    void PanelSetUp() {
      if (transform.FindChild("ItemList") && transform.FindChild("ItemList").FindChild("ItemFilter")) {
        _fillterBarPanel = transform.FindChild("ItemList").FindChild("ItemFilter").GetComponent<UIPanel>();

        if (_fillterBarPanel) {
          _fillterBarPanel.depth = 25;
        }

        if (transform.FindChild("ItemList").FindChild("ItemFilter").Find("Popup List")) {
          _popUpList = transform.FindChild("ItemList").FindChild("ItemFilter").Find("Popup List").GetComponent<UIPanel>();

          if (_popUpList) {
            _popUpList.depth = 26;
          }
        }
      }

      if (transform.FindChild("ItemList") && transform.FindChild("ItemList").FindChild("ItemScrollView")) {
        _listPanel = transform.FindChild("ItemList").FindChild("ItemScrollView").GetComponent<UIPanel>();

        if (_listPanel) {
          _listPanel.depth = 24;
        }
      }
    }
  }
}
