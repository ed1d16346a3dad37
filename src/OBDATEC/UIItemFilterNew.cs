/*
 * Shows a sort popup and category buttons for one page, configured from the ItemFilterData stored
 * under the page's FilterUIType. It keeps the chosen sort type and a summed FilterValue that item
 * lists test against, and calls the owner's callbacks when either changes. Category clicks arrive
 * as a button index through the mediator's OnMemoryPieceClicked event. The popup's change listener
 * is added only once the popup is clicked. The first TurnOn resets the filter and the sort; later
 * calls keep the earlier choices.
 */
using Common;
using System.Collections.Generic;
using UnityEngine;
using System;
using Zenlebex.Framework.Logging;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{
    public class UIItemFilterNew : MonoBehaviour
    {
        public FilterSortType CurFilterType
        {
            get { return _curFilterType; }
        }
        public int FilterValue
        {
            get { return _filterValue; }
        }

        public UIPopupList PopList;
        public UIGrid FilterBtnGrid;
        public GameObject AllButton;
        public UILabel AllButtonLabel;
        public GameObject AllButtonSelction;
        public BoxCollider AllButtonCollider;
        public GameObject[] FilterButton;
        public UISprite[] FilterButtonSprite;
        public UISprite[] FilterButtonSelectSprite;
        public BoxCollider[] FilterButtonCollider;

        private int _filterValue;
        private bool _isInitPopListEvent = false;
        private bool _isTurnOnOnce = false;

        private FilterSortType _curFilterType = FilterSortType.Default;

        private Action _onFilterButtonCallback;
        private Action _onFilterChangeCallback;

        private ItemFilterData _filterData;
        private FilterClickType _clickedType;
        /// <summary>
        /// Maps the popup's localized values to sort types, with the dictionary below mapping back;
        /// both must hold the same pairs.
        /// </summary>
        private static Dictionary<string, FilterSortType> _localizeToFileterType;
        private static Dictionary<FilterSortType, string> _filterSortTypeToLocalize;

        static UIItemFilterNew()
        {
            _localizeToFileterType = new Dictionary<string, FilterSortType>();
            _localizeToFileterType.Add("838", FilterSortType.Default);
            _localizeToFileterType.Add("839", FilterSortType.LevelHigh);
            _localizeToFileterType.Add("840", FilterSortType.QualityHigh);
            _localizeToFileterType.Add("841", FilterSortType.TimeNear);
            _localizeToFileterType.Add("842", FilterSortType.Equip);
            _localizeToFileterType.Add("843", FilterSortType.Attribute);
            _localizeToFileterType.Add("911", FilterSortType.Kind);
            _localizeToFileterType.Add("912", FilterSortType.Cat);

            _filterSortTypeToLocalize = new Dictionary<FilterSortType, string>();
            _filterSortTypeToLocalize.Add(FilterSortType.Default, "838");
            _filterSortTypeToLocalize.Add(FilterSortType.LevelHigh, "839");
            _filterSortTypeToLocalize.Add(FilterSortType.QualityHigh, "840");
            _filterSortTypeToLocalize.Add(FilterSortType.TimeNear, "841");
            _filterSortTypeToLocalize.Add(FilterSortType.Equip, "842");
            _filterSortTypeToLocalize.Add(FilterSortType.Attribute, "843");
            _filterSortTypeToLocalize.Add(FilterSortType.Kind, "911");
            _filterSortTypeToLocalize.Add(FilterSortType.Cat, "912");
        }

        /// <summary>
        /// With no filter data for the page, the buttons and popup are hidden and nothing else is
        /// set up, including the callbacks.
        /// </summary>
        public void TurnOn(FilterUIType pageID, FilterClickType clickType, Action onFilBtnCallback, Action onFilBarCallback, BinaryType startValue, FilterSortType sortType)
        {
            if (!BaseData<int, ItemFilterData>.Data.ContainsKey((int)pageID))
            {
                FilterBtnGrid.gameObject.SetActive(false);
                PopList.gameObject.SetActive(false);
                return;
            }

            _filterData = BaseData<int, ItemFilterData>.Data[(int)pageID];

            _clickedType = clickType;

            SetFilterBar(_filterData);
            SetFilterButton(_filterData);

            // Each TurnOn adds one subscription, which TurnOff or OnDestroy removes.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked += OnFilterButtonClicked;

            if (!_isTurnOnOnce)
            {
                _isTurnOnOnce = true;

                _filterValue = 0;
                _curFilterType = sortType;

                PopList.value = _filterSortTypeToLocalize[sortType];
            }

            // The start value is looked up in the button list. A value not in the list gives index
            // -1, which single mode treats as the All button and multi mode logs. This runs before
            // the callbacks below are stored, so it calls those left by an earlier TurnOn, or none
            // on the first.
            if (startValue != BinaryType.None)
                OnFilterButtonClicked(_filterData.FilterButtonList.IndexOf((int)startValue));

            _onFilterChangeCallback = onFilBarCallback;
            _onFilterButtonCallback = onFilBtnCallback;
        }
        /// <summary>
        /// Clears the popup flag so the next OnPoplistClicked adds the listener again.
        /// </summary>
        public void TurnOff()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked -= OnFilterButtonClicked;
            PopList.onChange.Remove(new EventDelegate(OnFilterValueChanged));
            _isInitPopListEvent = false;
        }

        /// <summary>
        /// Adds the change listener lazily, at most once until TurnOff.
        /// </summary>
        public void OnPoplistClicked()
        {
            if (!_isInitPopListEvent)
            {
                _isInitPopListEvent = true;
                PopList.onChange.Add(new EventDelegate(OnFilterValueChanged));
            }
        }
        /// <summary>
        /// Only localized popups are read; an unknown value is logged and the sort type stays as it
        /// was.
        /// </summary>
        public void OnFilterValueChanged()
        {
            if (PopList == null)
                return;

            if (PopList.isLocalized)
            {
                if (!_localizeToFileterType.ContainsKey(PopList.value))
                {
                    CommonLogger.Error("[UIItemFilterNew.OnFilterValueChanged] LocalizeToFileterType not contain key [" + PopList.value + "]");
                    return;
                }

                _curFilterType = _localizeToFileterType[PopList.value];

                _onFilterChangeCallback = GetNullCheckedCallback(_onFilterChangeCallback);

                _onFilterChangeCallback();
            }
        }

        /// <summary>
        /// Replaces a null callback with an empty delegate. Callers store the result back, so a
        /// missing callback becomes a lasting no-op.
        /// </summary>
        private Action GetNullCheckedCallback(Action callback)
        {
            return callback == null
                ? delegate () { } 
                : callback;
        }

        private void OnDestroy()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked -= OnFilterButtonClicked;
            PopList.onChange.Remove(new EventDelegate(OnFilterValueChanged));
        }

        /// <summary>
        /// Index -1 stands for the All button. FilterButtonSprite and FilterButtonCollider must be
        /// at least as long as FilterButtonSelectSprite, since one loop indexes all three.
        /// </summary>
        private void OnFilterButtonClicked(int index)
        {
            Action inputFilterValue = delegate ()
            {
                _filterValue += GetFilterValue(index, _filterData.FilterButtonList, _clickedType);

                _onFilterButtonCallback = GetNullCheckedCallback(_onFilterButtonCallback);

                _onFilterButtonCallback();
            };

            // In single mode the value is reset to 0, and exactly one button, or All, is shown as
            // selected and made unclickable.
            if (_clickedType == FilterClickType.Single)
            {
                Action<int> allCategoryButton = delegate (int value)
                {
                    _filterValue = value;
                };

                Action<Color, bool, bool> inputOtherButtonState = delegate (Color color, bool selectionState, bool colliderState)
                {
                    for (int i = 0; i < FilterButtonSelectSprite.Length; i++)
                    {
                        FilterButtonSprite[i].color = color;
                        FilterButtonSelectSprite[i].gameObject.SetActive(selectionState);
                        FilterButtonCollider[i].enabled = colliderState;
                    }
                };

                Action<Color, bool, bool> inputAllButtonState = delegate (Color color, bool selectionState, bool colliderState)
                {
                    AllButtonLabel.color = color;
                    AllButtonSelction.SetActive(selectionState);
                    AllButtonCollider.enabled = colliderState;
                };

                // The All button leaves FilterValue at 0, which GetFilterItemDataList treats as
                // showing everything, and it notifies the mediator instead of the owner callback.
                if (index == -1)
                {
                    allCategoryButton(0);
                    inputOtherButtonState(Color.gray, false, true);
                    inputAllButtonState(Color.white, true, false);

                    BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked();
                }
                else
                {
                    allCategoryButton(0);
                    inputOtherButtonState(Color.gray, false, true);
                    inputAllButtonState(Color.gray, false, true);

                    FilterButtonSprite[index].color = Color.white;
                    FilterButtonSelectSprite[index].gameObject.SetActive(true);
                    FilterButtonCollider[index].enabled = false;

                    // For example, with FilterButtonList [1, 2, 4], clicking index 2 sets
                    // FilterValue to 4.
                    inputFilterValue();
                }
            }
            else
            {
                if (index == -1)
                {
                    Zenlebex.Framework.Logging.CommonLogger.Error("[UIItemFilterNew.OnFilterButtonClicked] All Button only opened that clikedType is single");
                    return;
                }

                // Multi mode toggles the clicked button. The new state is set before
                // inputFilterValue, so GetFilterValue sees it.
                bool isSelectChangeActiveState = (FilterButtonSelectSprite[index].gameObject.activeInHierarchy)
                                                ? false
                                                : true;

                FilterButtonSprite[index].color = (isSelectChangeActiveState) ? Color.white : Color.gray;
                FilterButtonSelectSprite[index].gameObject.SetActive(isSelectChangeActiveState);

                // With [1, 2, 4]: selecting index 0 gives 1, then selecting index 2 gives 5, then
                // deselecting index 0 gives 4.
                inputFilterValue();
            }
        }
        /// <summary>
        /// Single mode returns the button's list value. Multi mode returns it positive when the
        /// button is now selected and negative when not, so the running sum adds and removes it.
        /// </summary>
        private int GetFilterValue(int buttonIndex, List<int> filterBtnList, FilterClickType clikedType)
        {
            if (clikedType == FilterClickType.Single)
            {
                return filterBtnList[buttonIndex];
            }
            else
            {
                int index = filterBtnList[buttonIndex];
                return (FilterButtonSelectSprite[buttonIndex].gameObject.activeInHierarchy)
                                        ? index
                                        : -index;
            }
        }
        
        /// <summary>
        /// An empty bar list hides the popup; otherwise the popup's items are rebuilt from scratch,
        /// one entry per bar value.
        /// </summary>
        private void SetFilterBar(ItemFilterData filterData)
        {
            if (PopList == null)
            {
                CommonLogger.Error("[UIItemFilterNew.SetFilterBar] PopList is null");
                return;
            }

            if (filterData.FilterBarList.Count == 0)
            {
                PopList.gameObject.SetActive(false);
                return;
            }

            PopList.items.Clear();
            PopList.gameObject.SetActive(true);

            for (int i = 0; i < filterData.FilterBarList.Count; i++)
            {
                PopList.items.Add(ItemDataUtility.GetFilterButtonIconSpriteName(filterData.FilterBarList[i]));
            }
        }
        /// <summary>
        /// An empty button list returns early without changing the visibility of the grid or the
        /// All button. The All button shows only when FilterAllButtonState equals BinaryType.first.
        /// </summary>
        private void SetFilterButton(ItemFilterData filterData)
        {
            if (filterData.FilterButtonList.Count == 0)
            {
                return;
            }

            bool isUsefullAllButton = filterData.FilterAllButtonState == (int)BinaryType.first;
            AllButton.SetActive(isUsefullAllButton);
            FilterBtnGrid.gameObject.SetActive(true);

            for (int i = 0; i < FilterButton.Length; i++)
            {
                if (FilterButtonSprite[i] == null)
                {
                    CommonLogger.Error("[UIItemFilterNew.SetFilterButton] FilterButtonSprite index [" + i + "] is null");
                    continue;
                }

                if (FilterButton[i] == null)
                {
                    CommonLogger.Error("[UIItemFilterNew.SetFilterButton] FilterButton index [" + i + "] is null");
                    continue;
                }

                // Buttons past the data's count are hidden and their sprite cleared; for example,
                // five buttons and three entries show the first three. FilterButtonSpriteList must
                // be as long as FilterButtonList.
                bool isValidIndex = (i < filterData.FilterButtonList.Count);

                FilterButtonSprite[i].spriteName = (isValidIndex) ? filterData.FilterButtonSpriteList[i] : string.Empty;
                FilterButton[i].SetActive((isValidIndex) ? true : false);
            }
        }
    }
}
