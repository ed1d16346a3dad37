/*
 * Lists backpack items for the upgrade screen and forwards selections to UIObjUpgradeRoot. On
 * turn-on it checks that UpgradeRoot is assigned, then copies the backpack items of ListType into
 * _filterItemList, refreshes the list and sets panel depths. A row press stores the item as the
 * mediator's SelectItem. Press type 0 creates the upgrade root for it and type 1 sets it as the
 * upgrade source. Destroying the list turns it off and, while IsCloseUpgradeRoot is true, destroys
 * the UpgradeRoot object as well.
 */
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Protocol;
using Zenlebex.Framework;
using UnityEngine;

namespace OBDATEC
{
    public class UIObjEnhanceItemList : UIBaseItemList
    {
        /// <summary>
        /// OnTurnOn sets this back to true, so code that wants the upgrade root kept must clear it
        /// after turn-on and before the list is destroyed.
        /// </summary>
        [HideInInspector]
        public bool IsCloseUpgradeRoot = true;
        [HideInInspector]
        public UIObjUpgradeRoot UpgradeRoot;

        private int _curInfoUIType;
        private ItemBase _originalItem;
        private UIPanel _listPanel;
        private UIPanel _fillterBarPanel;
        private UIPanel _popUpList;

        #region Common


        protected override void OnTurnOn()
        {
            // Base turn-on runs before the check, so it still happens when UpgradeRoot is missing.
            base.OnTurnOn();
            // With no UpgradeRoot the list is left unfilled, because every row press would need
            // it.
            if (CheckPublicObj())
            {
                return;
            }

            // RefreshList
            _filterItemList = new List<ItemBase>(CastArrayListToItemBase(BackPack.GetItemList(ListType)));
            OnFilterButtonClicked();

            IsCloseUpgradeRoot = true;
            PanelSetUp();
        }


        protected override void SetEvent(bool value)
        {
            if (value)
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked += OnFilterButtonClicked;
            }
            else
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked -= OnFilterButtonClicked;
            }

            base.SetEvent(value);
        }

        #endregion


        #region Item Events


        /// <summary>
        /// buttonIndex indexes _filterItemList directly. Type 0 builds the upgrade root around the
        /// item and type 1 only sets it as the upgrade source; other types just go to the base
        /// handler.
        /// </summary>
        protected override void OnUIPressButtonClicked(int buttonIndex, int itemID, int itemPos, int curPressType)
        {
            if (curPressType == 0)
            {
                var targetItem = _filterItemList[buttonIndex];
                BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem = targetItem;
                _originalItem = targetItem;
                _curInfoUIType = (int)GetItemInfoUIType(targetItem.ItemID);

                UpgradeRoot.CreateRoot(targetItem);
            }
            else if (curPressType == 1)
            {
                var targetItem = _filterItemList[buttonIndex];
                BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem = targetItem;
                _originalItem = targetItem;
                _curInfoUIType = (int)GetItemInfoUIType(targetItem.ItemID);

                UpgradeRoot.SetUpUpgradeSource(targetItem);
            }


            base.OnUIPressButtonClicked(buttonIndex, itemID, itemPos, curPressType);

        }

        /// <summary>
        /// Turn-off comes first, so event handlers are released before the upgrade root's object is
        /// destroyed.
        /// </summary>
        protected override void OnUIBaseItemListDestroy()
        {
            OnTurnOff();

            if (IsCloseUpgradeRoot)
            {
                Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(UpgradeRoot.gameObject);
            }
        }

        #endregion

        protected override void OnFilterButtonClicked()
        {
            //由于此页面显示强化中的对象，绕开可强化筛选直接筛选全部装备。加個_filterItemList来取道具文才正确。
            RefreshInfiniteList(GetFilterItemDataList(ItemSortUtility.GetSortedItemData(ItemFilter.CurFilterType, _backPackList, CurPageType), _behaviorList, _filterItemList));
            base.OnFilterButtonClicked();
        }

        protected override void OnFileterChanged()
        {
            // Sorts only the current _filterItemList instead of the full _backPackList.
            RefreshInfiniteList(GetFilterItemDataList(ItemSortUtility.GetSortedItemData(ItemFilter.CurFilterType, _filterItemList, CurPageType), _behaviorList, _filterItemList));
            base.OnFilterButtonClicked();
        }

        /// <summary>
        /// Returns true when setup must stop, which is the reverse of a usual "is valid" check.
        /// </summary>
        private bool CheckPublicObj()
        {
            if (UpgradeRoot == null)
            {
                Debug.LogError("[UIObjEnhanceItemList.CheckPublicObj] UpgradeRoot is null. GameObject : " + gameObject.name);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Depths 11, 12 and 13 keep the scroll view under the filter bar and the popup list above
        /// both. Each child lookup is checked first, so a missing node is skipped.
        /// </summary>
        private void PanelSetUp()
        {
            if (transform.FindChild("ItemList") && transform.FindChild("ItemList").FindChild("ItemFilter"))
            {
                _fillterBarPanel = transform.FindChild("ItemList").FindChild("ItemFilter").GetComponent<UIPanel>();

                if (_fillterBarPanel)
                {
                    _fillterBarPanel.depth = 12;
                }

                if (transform.FindChild("ItemList").FindChild("ItemFilter").Find("Popup List"))
                {
                    _popUpList = transform.FindChild("ItemList").FindChild("ItemFilter").Find("Popup List").GetComponent<UIPanel>();

                    if (_popUpList)
                    {
                        _popUpList.depth = 13;
                    }
                }
            }

            if (transform.FindChild("ItemList") && transform.FindChild("ItemList").FindChild("ItemScrollView"))
            {
                _listPanel = transform.FindChild("ItemList").FindChild("ItemScrollView").GetComponent<UIPanel>();

                if (_listPanel)
                {
                    _listPanel.depth = 11;
                }
            }

        }
    }
}
