/*
 * Shows the buy-side store catalogue as fixed pages of six item cells, with a row of page dots
 * below. On turn-on it fetches the store data from the mediator, resets to the first page, fills
 * the cells and rebuilds the dots. A filter change repeats the same steps with filtered data. Page
 * navigation goes through SelectPage, which toggles the matching dot and refills the cells. While
 * the object is enabled, a store-item click is routed to the item info page. _dataList,
 * _currentPage and _dotList are the state these steps share and keep in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
    public class UIObjStoreList : UIObject
    {
        public InfiniteListPopulator StoreItemList;
        public UIGrid FilterGrid;
        public UITable ItemTable;
        public UIGrid DotGrid;
        public UIObjStoreItemPage ItemInfoPage;

        /// <summary>
        /// Cells per page. FlushList indexes _itemList up to this count, so _itemList needs at
        /// least six entries.
        /// </summary>
        private static int pageCapacity = 6;

        private static int defaultPage = 0;

        /// <summary>
        /// ID given to a cell to show it as empty.
        /// </summary>
        private static int hideItemID = -1;

        [SerializeField]
        private UIObjStoreFilterIcon _filterPrefab;

        [SerializeField]
        private PageDot _dotPrefab;

        [SerializeField]
        private List<UIObjStoreItemCell> _itemList;

        private List<PageDot> _dotList = new List<PageDot>();

        private ArrayList _dataList;

        private int _currentPage = defaultPage;

        public void ShowItemPage()
        {
            Manager.Change("BuyItemPage");
        }

        public void FlushList(int pageIndex)
        {
            // Example: page 2 starts at index 12 and covers items 12–17.
            int startPos = pageIndex * pageCapacity;

            // It can be possible when no filter item existed,
            // currentPage variable would be changed in the filter-changed function.
            if (startPos > _dataList.Count)
                return;

            // Slots past the end of the data get hideItemID. For example, a last page holding 2
            // items hides cells 2–5.
            for (int i = 0; i < pageCapacity; i++)
            {
                if ((startPos + i) >= _dataList.Count)
                {
                    _itemList[i].Refresh(hideItemID);
                }
                else
                {
                    // Entries are cast with as, so an entry that is not StoreData becomes null and
                    // throws when ItemID is read.
                    var data = _dataList[startPos + i] as StoreData;
                    _itemList[i].Refresh(data.ItemID);
                }
            }
        }

        public void GotoNextPage()
        {
            // Index of the last page. For example, 13 items give (13-1)/6 = 2, so pages 0–2 exist.
            // An empty list gives -1/6 = 0 through integer truncation, so GotoNextPage does not
            // move.
            int lastPage = (_dataList.Count - 1) / pageCapacity;

            if (_currentPage < lastPage)
                SelectPage(++_currentPage);
        }

        public void GotoPreviousPage()
        {
            if (_currentPage > 0)
                SelectPage(--_currentPage);
        }

        public void SelectPage(int selectedPage)
        {
            _currentPage = selectedPage;
            // Needs a dot for this page; UpdatePageDots keeps one dot per page.
            _dotList[_currentPage].ToggleThis();
            FlushList(_currentPage);
        }

        public override void OnStart()
        {
            // Filter icons are built once, before the base start runs.
            InitFilterIcons();

            base.OnStart();
        }

        protected override void OnTurnOn()
        {
            // Subscribed on turn-on and removed in OnTurnOff, so filter changes refresh the list
            // only while it is shown.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemFilterChanged += OnFileterChanged;
            _dataList = BasePlayerInfoMediator<StoreMediator>.Instance.GetStoreData();
            _currentPage = defaultPage;

            FlushList(_currentPage);
            UpdatePageDots();
        }

        protected override void OnTurnOff()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemFilterChanged -= OnFileterChanged;
        }

        private void InitFilterIcons()
        {
            AddFilterIcon(ItemFilterType.Portion);
            AddFilterIcon(ItemFilterType.Decoration);
            FilterGrid.Reposition();
            // The icons are positioned first, then the whole filter grid is hidden.
            FilterGrid.gameObject.SetActive(false);
        }

        private void AddFilterIcon(ItemFilterType type)
        {
            var curBtn = NGUITools.AddChild(FilterGrid.gameObject, _filterPrefab.gameObject).GetComponent<UIObjStoreFilterIcon>();
            curBtn.FilterType = type;
            curBtn.gameObject.SetActive(true);
            curBtn.transform.SetParent(FilterGrid.transform);
        }

        private void OnFileterChanged(ItemFilterType filterType)
        {
            _dataList = BasePlayerInfoMediator<StoreMediator>.Instance.GetStoreData(filterType);
            _currentPage = defaultPage;
            FlushList(_currentPage);
            UpdatePageDots();
        }

        private void UpdatePageDots()
        {
            // Ceiling of Count / 6. For example, 13 items give 2 + 1 = 3 pages, 12 items give 2
            // pages and 0 items give 0 pages.
            int pageCount = _dataList.Count / pageCapacity + (_dataList.Count % pageCapacity == 0 ? 0 : 1);
            int prevSize = _dotList.Count;

            // Only the difference is added or destroyed, so existing dots are reused across
            // refreshes.
            if (pageCount > prevSize)
            {
                InsertInsufficientDots(pageCount, prevSize);
            }
            else if (pageCount < prevSize)
            {
                RemoveAdditionalDots(pageCount, prevSize);
            }

            DotGrid.Reposition();
            MoveDotGridToCenter(pageCount);

            // With zero pages there is no dot to toggle.
            if (_dotList.Count > _currentPage)
                _dotList[_currentPage].ToggleThis();
        }

        private void OnEnable()
        {
            // Subscribing on enable and removing on disable keeps one subscription to
            // ItemInfoPage.ShowItemPage while the object is active.
            BasePlayerInfoMediator<StoreMediator>.Instance.OnStoreItemClicked += ItemInfoPage.ShowItemPage;
        }

        private void OnDisable()
        {
            BasePlayerInfoMediator<StoreMediator>.Instance.OnStoreItemClicked -= ItemInfoPage.ShowItemPage;
        }

        private void RemoveAdditionalDots(int pageCount, int dotAmount)
        {
            if (dotAmount <= pageCount)
                return;

            for (int i = pageCount; i < dotAmount; i++)
            {
                // Each dot is unparented and deactivated before Destroy. Unity destroys it only at
                // the end of the frame, so this keeps it out of the grid's Reposition that
                // follows.
                _dotList[i].transform.SetParent(null);
                _dotList[i].gameObject.SetActive(false);
                Destroy(_dotList[i].gameObject);
            }

            // Drops the destroyed tail in one call, so indices 0..pageCount-1 still match pages.
            _dotList.RemoveRange(pageCount, dotAmount - pageCount);
        }

        private void InsertInsufficientDots(int pageCount, int dotAmount)
        {
            if (dotAmount >= pageCount)
                return;

            for (int i = dotAmount; i < pageCount; i++)
            {
                var newDot = NGUITools.AddChild(DotGrid.gameObject, _dotPrefab.gameObject).GetComponent<PageDot>();
                // Each dot stores its page index and is named after it, matching its place in
                // _dotList.
                newDot.Page = i;
                newDot.name = i.ToString();
                newDot.gameObject.SetActive(true);
                newDot.transform.SetParent(DotGrid.transform);
                _dotList.Add(newDot);
            }
        }

        private void MoveDotGridToCenter(int pageCount)
        {
            var pos = DotGrid.transform.localPosition;
            // Half the width of the dot prefab's sprite.
            int dirYDistance = _dotPrefab.GetComponent<UISprite>().width / 2;

            // Shifts the grid left by half a dot width per page. For example, a width of 20 with 3
            // pages gives x = -30.
            pos.x = -(dirYDistance * pageCount);
            DotGrid.transform.localPosition = pos;
        }
    }
}
