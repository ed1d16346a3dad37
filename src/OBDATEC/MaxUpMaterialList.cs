/*
 * Builds and handles the list of material items the player can pick for a max-up on the currently
 * selected equip. The list holds only backpack decorations with the same item ID as the selected
 * equip that are neither that equip itself nor equipped. Those candidates are sorted and filtered
 * into the shared behavior and filter lists before the list is drawn. A plain press takes the item
 * as the single material, hands it to the owning MaxUpMaterialSelect and closes that panel. The
 * other press type opens the accessory info popup.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class MaxUpMaterialList : UIBaseItemList
    {
        private const string _curPrefabPath = "ResourcesAB/CommonUINew/";

        /// <summary>
        /// Back-reference set by MaxUpMaterialSelect when it attaches this list, so picks can be
        /// passed up and the panel closed.
        /// </summary>
        [HideInInspector]
        public MaxUpMaterialSelect MaterialSelect;

        private UIPanel _listPanel;

        private UIPanel _fillterBarPanel;

        private UIPanel _popUpList;

        private ItemBase _clickItem;

        private int _clickItemIndex;

        private int _clickItemPos;

        private int _curInfoUIType;

        /// <summary>
        /// The candidate list is built before the panel depths are set and before the base turn-on.
        /// </summary>
        protected override void OnTurnOn()
        {
            InitList();
            PanelSetUp();
            base.OnTurnOn();
        }

        protected override void SetEvent(bool value)
        {
            if (value)
            {
                // The list-wide "all" button reuses the filter button handler, so it re-applies
                // the current filter.
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked += OnFilterButtonClicked;
            }
            else
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked -= OnFilterButtonClicked;
            }
            base.SetEvent(value);
        }

        /// <summary>
        /// The index, position and info type of the pressed item are kept in fields, so the
        /// info-popup delegate below reads the same item.
        /// </summary>
        protected override void OnUIPressButtonClicked(int buttonIndex, int itemID, int itemPos, int curPressType)
        {
            // buttonIndex indexes _filterItemList, the list produced by the last
            // GetFilterItemDataList call in InitList, so it matches what is on screen.
            _clickItem = _filterItemList[buttonIndex];
            _clickItemIndex = buttonIndex;
            _clickItemPos = itemPos;
            _curInfoUIType = (int)GetItemInfoUIType(_clickItem.ItemID);
            // Press type 0 selects the item as the material.
            if (curPressType == 0)
            {
                MaterialSelect.SetUpCellSet(_clickItem);
                // The mediator's material list is cleared before the add, so it only ever holds
                // this one pick, and a second pick replaces the first.
                BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Clear();
                BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Add(_clickItem);
                MaterialSelect.OnCloseClick();
            }
            else if (curPressType == 1)
            {
                // Press type 1 opens the accessory info UI, then shows the clicked item in the
                // second info slot.
                GetItemInfoUI(InfoUIType.Accessory, delegate
                {
                    _itemInfo[1].TurnOn(_clickItem, false, true);
                });
            }
            base.OnUIPressButtonClicked(buttonIndex, itemID, itemPos, curPressType);
        }

        /// <summary>
        /// Rebuilds the candidates from the backpack before re-running the filter handler, so the
        /// filter always works on current data.
        /// </summary>
        protected override void OnFileterChanged()
        {
            InitList();
            OnFilterButtonClicked();
        }

        /// <summary>
        /// Each child is looked up before it is used, so a prefab missing a part leaves that
        /// panel's depth alone instead of failing.
        /// </summary>
        private void PanelSetUp()
        {
            if ((bool)transform.FindChild("ItemList") && (bool)transform.FindChild("ItemList").FindChild("ItemFilter"))
            {
                _fillterBarPanel = transform.FindChild("ItemList").FindChild("ItemFilter").GetComponent<UIPanel>();
                if ((bool)_fillterBarPanel)
                {
                    // With depths 34 for the scroll view, 35 for the filter bar and 36 for the
                    // popup, the popup draws over the bar and the bar over the list.
                    _fillterBarPanel.depth = 35;
                }
                if ((bool)transform.FindChild("ItemList").FindChild("ItemFilter").Find("Popup List"))
                {
                    _popUpList = transform.FindChild("ItemList").FindChild("ItemFilter").Find("Popup List")
                        .GetComponent<UIPanel>();
                    if ((bool)_popUpList)
                    {
                        _popUpList.depth = 36;
                    }
                }
            }
            if ((bool)transform.FindChild("ItemList") && (bool)transform.FindChild("ItemList").FindChild("ItemScrollView"))
            {
                _listPanel = transform.FindChild("ItemList").FindChild("ItemScrollView").GetComponent<UIPanel>();
                if ((bool)_listPanel)
                {
                    _listPanel.depth = 34;
                }
            }
        }

        /// <summary>
        /// A backpack decoration becomes a candidate only when it is another instance with the
        /// selected equip's ID and is not equipped. For example, with three copies of the same
        /// decoration where one is the selection and one is worn, only the third is listed.
        /// </summary>
        private void InitList()
        {
            System.Collections.Generic.List<ItemBase> candidates = new System.Collections.Generic.List<ItemBase>();
            candidates.Clear();
            _backPackList.Clear();
            System.Collections.Generic.List<ItemBase> decorations = new System.Collections.Generic.List<ItemBase>(CastArrayListToItemBase(BackPack.GetItemList(ItemFilterType.Decoration)));
            foreach (ItemBase item in decorations)
            {
                Equip equip = BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem as Equip;
                if ((item != equip) && (item.ItemID == equip.ItemID))
                {
                    Equip itemEquip = item as Equip;
                    if (!itemEquip.IsEquiping())
                    {
                        candidates.Add(item);
                    }
                }
            }
            // The candidates are sorted by the current filter type and page type, then filtered
            // into _behaviorList and _filterItemList, and the result feeds the infinite list.
            RefreshInfiniteList(GetFilterItemDataList(ItemSortUtility.GetSortedItemData(ItemFilter.CurFilterType, candidates, CurPageType), _behaviorList, _filterItemList));
        }
    }
}
