/*
 * Shows the manufacture item list in one of two modes. In Create mode the list holds one cell per
 * manufacture group for the player's class; a cell's available icon is lit when the backpack holds
 * enough of the group's first recipe materials. In Evolution mode the list holds backpack items,
 * sorted and filtered the way the shared item-list base does it. A plain press opens the
 * manufacture controller for the item, passing the item itself as the evolution base in Evolution
 * mode. The list re-reads the backpack after a manufacture finishes. Filter-button refreshes are
 * ignored while the controller is open, tracked through a mediator event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;
using ItemType = OBDATEC.Protocol.ItemType;

namespace OBDATEC
{
    public class UIManufactureItemList : UIBaseItemList
    {
        public enum BusinessType
        {
            Create,

            Evolution
        }

        /// <summary>
        /// Chooses which data GetRefreshItemList builds and whether a press passes an evolution
        /// base.
        /// </summary>
        public BusinessType CurBusinessType;

        public UIManufactureInfoController MakeController;

        public UIGroupManager GroupController;

        /// <summary>
        /// Flow index set by UIObjManufactureTopRight (0 create, 1 evolution) and passed on to the
        /// controller.
        /// </summary>
        public int CurrentFlow;

        /// <summary>
        /// True while the manufacture controller is open; OnFilterButtonClicked skips refreshing
        /// then.
        /// </summary>
        private bool _controllerOpenState;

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
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnManufactureControllerOpenState += OnManufactureControllerOpenState;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnManufactureItemFinished += OnManufactureFinished;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked += OnItemListAllButtonClicked;
            }
            else
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnManufactureControllerOpenState -= OnManufactureControllerOpenState;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnManufactureItemFinished -= OnManufactureFinished;
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemListAllButtonClicked -= OnItemListAllButtonClicked;
            }
            base.SetEvent(value);
        }

        protected override void Start()
        {
            _controllerOpenState = false;
            // The list is offset 5 units down before the base Start runs.
            transform.localPosition = new Vector3(0f, -5f, 0f);
            base.Start();
        }

        /// <summary>
        /// Only items with EquipData are checked. An equip whose current quality differs from its
        /// data's MaxQuality is reported invalid, and any ID without EquipData is reported valid.
        /// </summary>
        protected override bool IsInvalidItem(ItemBase item)
        {
            if (BaseData<int, EquipData>.Data.ContainsKey(item.ItemID) && BaseData<int, EquipData>.Data[item.ItemID].MaxQuality != (item as Equip).GetItemQuality())
            {
                return true;
            }
            return false;
        }

        protected override void OnUIPressButtonClicked(int buttonIndex, int itemID, int itemPos, int curPressType)
        {
            if (curPressType == 0)
            {
                ItemBase evolutionBase = null;
                // Only Evolution mode sends the clicked item as the base; Create mode sends null
                // and relies on itemID alone.
                if (CurBusinessType == BusinessType.Evolution)
                {
                    if (_filterItemList[buttonIndex] == null)
                    {
                        Zenlebex.Framework.Logging.CommonLogger.Error("[UIManufactureItemList.OnListCellClicked] _filterItemList is null");
                        return;
                    }
                    evolutionBase = _filterItemList[buttonIndex];
                }
                MakeController.Init(CurrentFlow, itemID, evolutionBase, GroupController);
            }
            base.OnUIPressButtonClicked(buttonIndex, itemID, itemPos, curPressType);
        }

        /// <summary>
        /// While the controller is open, the whole handler is skipped, including the base
        /// filter-change call.
        /// </summary>
        protected override void OnFilterButtonClicked()
        {
            if (!_controllerOpenState)
            {
                RefreshInfiniteList(GetRefreshItemList(_backPackList));
                base.OnFileterChanged();
            }
        }

        /// <summary>
        /// Unlike the button handler, a filter change always refreshes, even with the controller
        /// open.
        /// </summary>
        protected override void OnFileterChanged()
        {
            RefreshInfiniteList(GetRefreshItemList(_backPackList));
            base.OnFileterChanged();
        }

        private void OnItemListAllButtonClicked()
        {
            RefreshInfiniteList(GetRefreshItemList(_backPackList));
        }

        private void OnManufactureControllerOpenState(bool value)
        {
            _controllerOpenState = value;
        }

        /// <summary>
        /// Evolution re-reads the backpack, since the finished item changed it. Create keeps the
        /// backpack and only rebuilds the group table, passing SelectItemIndex - 1.
        /// </summary>
        private void OnManufactureFinished(ItemBase item, int itemPos)
        {
            if (CurBusinessType == BusinessType.Evolution)
            {
                CastArrayListToItemBase(BackPack.GetItemList(ListType));
                RefreshInfiniteList(GetRefreshItemList(_backPackList));
            }
            else
            {
                ItemPopulator.InitTableView(GetManufactureList(_behaviorList), SelectItemIndex - 1, 0, "RepositionListNotUseTableReposition");
            }
        }

        /// <summary>
        /// Evolution sorts the given items by the current filter and page type, then filters them
        /// into _behaviorList and _filterItemList. Create ignores itemList and lists manufacture
        /// groups instead.
        /// </summary>
        private ArrayList GetRefreshItemList(List<ItemBase> itemList)
        {
            ArrayList arrayList;
            if (CurBusinessType == BusinessType.Evolution)
            {
                arrayList = ItemSortUtility.GetSortedItemData(ItemFilter.CurFilterType, itemList, CurPageType);
                arrayList = GetFilterItemDataList(arrayList, _behaviorList, _filterItemList);
            }
            else
            {
                arrayList = GetManufactureList(_behaviorList);
            }
            return arrayList;
        }

        /// <summary>
        /// The passed list is cleared and refilled in place, then returned, so the caller's list
        /// and the result are the same object.
        /// </summary>
        private ArrayList GetManufactureList(ArrayList behaviorList)
        {
            List<ManufactureData.ManafacutreGroup> list = ManufactureData.GetCreateGroupList((int)CurrentPlayer.PlayerClass);
            behaviorList.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                BegPageCellData begPageCellData = new BegPageCellData();
                ItemType type = ItemDataUtility.GetItemType(list[i].ItemID);
                begPageCellData.ItemID = list[i].ItemID;
                begPageCellData.ItemType = (byte)type;
                begPageCellData.FilterType = ItemDataUtility.GetItemFilterType(type, begPageCellData.ItemID, ListType);
                // A filter value of 0 lets every cell through. Otherwise a cell is kept only if
                // its filter type shares a bit with the filter value; for example, a filter of 6
                // drops a cell of type 1, since 6 & 1 is 0.
                if (ItemFilter.FilterValue != 0 && ((ItemFilter.FilterValue) & begPageCellData.FilterType) == 0)
                {
                    continue;
                }
                begPageCellData.ItemQuality = ItemDataUtility.GetItemQuality(type, begPageCellData.ItemID);
                begPageCellData.ItemName = ItemDataUtility.GetItemName(begPageCellData.ItemID);
                begPageCellData.ItemIcon = ItemDataUtility.GetIconSpriteName(begPageCellData.ItemID);
                begPageCellData.IsEquipping = false;
                // Availability is judged from the group's first recipe only.
                begPageCellData.IsOpenAvailableIcon = IsMaterialAreCollected(list[i].DataList[0]);
                begPageCellData.CurrentFilterUIType = 2;
                behaviorList.Add(begPageCellData);
            }
            return behaviorList;
        }

        private int GetItemNumber(int itemID)
        {
            ArrayList itemList = BackPack.GetItemList(ItemFilterType.Decoration);
            int matches = 0;
            for (int i = 0; i < itemList.Count; i++)
            {
                ItemBase itemBase = (ItemBase)itemList[i];
                if (itemBase.ItemID == itemID)
                {
                    matches++;
                }
            }
            return matches;
        }

        private bool IsOpenNewIcon(int levelLimit, int currentLevel, int equipID)
        {
            if (levelLimit == currentLevel && !PlayerPrefs.HasKey(equipID.ToString()))
            {
                PlayerPrefs.SetInt(equipID.ToString(), 1);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when every listed material is held in at least the needed number. For
        /// example, holding 2 of a material that needs 3 gives false. An empty material list gives
        /// true.
        /// </summary>
        private bool IsMaterialAreCollected(ManufactureData manufactureData)
        {
            for (int i = 0; i < manufactureData.MaterialList.Count; i++)
            {
                int itemNum = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(manufactureData.MaterialList[i].ItemID, ItemFilterType.Material);
                if (itemNum < manufactureData.MaterialList[i].ItemNum)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
