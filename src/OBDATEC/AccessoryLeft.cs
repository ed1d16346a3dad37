/*
 * The left panel of the accessory page, made of slot cells. OnTurnOn turns on every cell and
 * subscribes to the memory-piece click event. Each 1-based click plays the clicked cell forward
 * and reverses the previously clicked one. When a cell opens the item list, the BaseItemPage
 * prefab is loaded and set up as an AccessoryItemList. That list is filtered to the binary type of
 * the last clicked button.
 */
using UnityEngine;
using Zenlebex.Framework;
using OBDATEC.Common;

namespace OBDATEC
{
    public class AccessoryLeft : UIObject
    {
        /// <summary>
        /// Maps button indexes 1 to 5 to binary types; any other index makes the lookup in
        /// AccessoryItemListCallback throw KeyNotFoundException.
        /// </summary>
        private static System.Collections.Generic.Dictionary<int, BinaryType> _btnIndexToBinaryTypeDict = new System.Collections.Generic.Dictionary<int, BinaryType> {
            { 1, BinaryType.first },
            { 2, BinaryType.Second },
            { 3, BinaryType.Third },
            { 4, BinaryType.Fourth },
            { 5, BinaryType.Fifth }   
        };

        public AccessoryLeftCell[] LeftCells;
        public UILabel LeftTitle;
        public string LeftTitleID;

        private int _btnClickedIndex;
        private int _cellPreviosIndex;

        public void OnEntryItemList()
        {
            StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, AccessoryItemListCallback, "ResourcesAB/CommonUINew/BaseItemPage"));
        }

        protected override void OnTurnOn()
        {
            for (int i = 0; i < LeftCells.Length; i++)
            {
                LeftCells[i].TurnOn(this);
            }
            // -1 means no cell has been clicked yet, so the first click reverses nothing.
            _cellPreviosIndex = -1;
            LeftTitle.text = Localization.Get(LeftTitleID);
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked += OnButtonClicked;
            base.OnTurnOn();
        }

        protected override void OnTurnOff()
        {
            for (int i = 0; i < LeftCells.Length; i++)
            {
                LeftCells[i].TurnOff();
            }
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnMemoryPieceClicked -= OnButtonClicked;
            base.OnTurnOff();
        }

        /// <summary>
        /// The index is 1-based: a click with 3 stores 3 for the binary-type lookup and plays
        /// LeftCells[2]. Clicking the same cell again only plays it forward.
        /// </summary>
        private void OnButtonClicked(int index)
        {
            _btnClickedIndex = index;
            index--;
            LeftCells[index].PlayForward();
            if (_cellPreviosIndex >= 0 && _cellPreviosIndex < LeftCells.Length && _cellPreviosIndex != index)
            {
                LeftCells[_cellPreviosIndex].PlayReverse();
            }
            _cellPreviosIndex = index;
        }
        
        private void AccessoryItemListCallback(GameObject downloadedGameObject, System.Collections.Generic.List<object> paraObj)
        {
            AccessoryItemList accessoryItemList = downloadedGameObject.AddComponent<AccessoryItemList>();
            accessoryItemList.ListType = ItemFilterType.Decoration;
            accessoryItemList.CurFilterClickType = FilterClickType.Single;
            accessoryItemList.ListFilterUIType = Common.FilterUIType.ManufacturePage;
            accessoryItemList.CurPageType = PageType.ManufacturePage;
            // Uses the most recent click, which the cell's PlayForward follows before it calls
            // OnEntryItemList.
            accessoryItemList.CurBinaryType = _btnIndexToBinaryTypeDict[_btnClickedIndex];
            accessoryItemList.SortType = Common.FilterSortType.QualityHigh;
        }
    }
}
