/*
 * Item list for the reforge flow that shows the backpack items of ListType and routes presses to
 * MaxUpRoot. OnTurnOn builds the filtered list from the backpack, refreshes the infinite list and
 * sets panel depths, and only then lets the base class turn on. SetEvent keeps the mediator's
 * all-items event subscribed only while the list is active. Destroying the list also destroys the
 * whole MaxUpRoot prefab unless IsCloseRoot was cleared first.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.Protocol;


namespace OBDATEC
{
    public class MaxUpSourceList : UIBaseItemList
    {
        /// <summary>
        /// 由MaxUpRoot設定
        /// </summary>
        [HideInInspector] public MaxUpRoot MaxUpRoot;

        private int _curInfoUIType;
        private ItemBase _originalItem;
        private UIPanel _listPanel;
        private UIPanel _fillterBarPanel;
        private UIPanel _popUpList;
        private int _selectItemIndex;

        /// <summary>
        /// Reset to true on every turn-on. A caller that wants the list gone but MaxUpRoot kept
        /// must set it to false just before destruction.
        /// </summary>
        [HideInInspector] public bool IsCloseRoot = true;

        protected override void OnTurnOn()
        {
            // Without MaxUpRoot this turn-on stops before base.OnTurnOn, after logging.
            if (CheckPublicObj())
            {
                return;
            }

            // The item list is rebuilt from the backpack on every turn-on, so items added or
            // removed since the last opening are shown.
            _filterItemList = new List<ItemBase>(CastArrayListToItemBase(BackPack.GetItemList(ListType)));
            OnFilterButtonClicked();
            IsCloseRoot = true;
            PanelSetUp();
            base.OnTurnOn();
        }

        /// <summary>
        /// Subscribe and unsubscribe are paired on the same flag, so the handler is not left on the
        /// mediator after the list turns off.
        /// </summary>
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

        protected override void OnUIPressButtonClicked(int buttonIndex, int itemID, int itemPos, int curPressType)
        {
            // buttonIndex indexes _filterItemList, so that list must be in the same order as the
            // displayed buttons.
            ItemBase item = _filterItemList[buttonIndex];
            //增強是選到的item
            _originalItem = item;
            BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem = item;
            _selectItemIndex = buttonIndex;
            _curInfoUIType = (int) GetItemInfoUIType(item.ItemID);


            // Press type 0 skips the detail card and goes straight to the confirmation. Type 1
            // opens the source detail card. Any other type only records the selection before the
            // base handler runs.
            if (curPressType == 0)
            {
                MaxUpRoot.SourceSelectListTurnOff();
                MaxUpRoot.SetUpMaxUpConfrim(item);
            }
            else if (curPressType == 1)
            {
                //點選後
                MaxUpRoot.SetUpMaxUpSource(item);
            }

            base.OnUIPressButtonClicked(buttonIndex, itemID, itemPos, curPressType);
        }

        protected override void OnUIBaseItemListDestroy()
        {
            OnTurnOff();
            if (IsCloseRoot)
            {
                Zenlebex.Framework.Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(MaxUpRoot.gameObject, false);
            }
        }

        /// <summary>
        /// Sorts the full backpack list, while OnFileterChanged sorts the current filtered list;
        /// both then run the base filter-button handler.
        /// </summary>
        protected override void OnFilterButtonClicked()
        {
            RefreshInfiniteList(GetFilterItemDataList(
                ItemSortUtility.GetSortedItemData(ItemFilter.CurFilterType, _backPackList, CurPageType),
                _behaviorList,
                _filterItemList));
            base.OnFilterButtonClicked();
        }

        protected override void OnFileterChanged()
        {
            RefreshInfiniteList(GetFilterItemDataList(
                ItemSortUtility.GetSortedItemData(ItemFilter.CurFilterType, _filterItemList, CurPageType),
                _behaviorList,
                _filterItemList));
            base.OnFilterButtonClicked();
        }

        #region legacyCode

        private bool CheckPublicObj()
        {
            if (MaxUpRoot == null)
            {
                Debug.LogError("[UIObjEnhanceItemList.CheckPublicObj] UpgradeRoot is null. GameObject : " + gameObject.name);
                return true;
            }
            return false;
        }

        //處理重疊時後面物件會搶Raycast
        private void PanelSetUp()
        {
            // Depths are fixed at 24 for the scroll view, 25 for the filter bar and 26 for its
            // popup, so the popup draws above the bar and the bar above the list. Each child is
            // looked up by name and skipped if missing.
            if (transform.FindChild("ItemList") && transform.FindChild("ItemList").FindChild("ItemFilter"))
            {
                _fillterBarPanel = transform.FindChild("ItemList").FindChild("ItemFilter").GetComponent<UIPanel>();
                if (_fillterBarPanel)
                {
                    _fillterBarPanel.depth = 25;
                }
                if (transform.FindChild("ItemList").FindChild("ItemFilter").Find("Popup List"))
                {
                    _popUpList = transform.FindChild("ItemList").FindChild("ItemFilter").Find("Popup List")
                        .GetComponent<UIPanel>();

                    if (_popUpList)
                    {
                        _popUpList.depth = 26;
                    }
                }
                
            }
            if (transform.FindChild("ItemList") && transform.FindChild("ItemList").FindChild("ItemScrollView"))
            {
                _listPanel = transform.FindChild("ItemList").FindChild("ItemScrollView").GetComponent<UIPanel>();
                if (_listPanel)
                {
                    _listPanel.depth = 24;
                }
            }
        }

        #endregion
    }
}
