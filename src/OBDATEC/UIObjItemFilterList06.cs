/*
 * Lists backpack items for an ItemFilterType, starting with Material. It leaves out the item
 * selected in MainUIMediator and any equipment that is currently worn. Like UIObjItemFilterList,
 * it follows MainUIMediator's item filter and the container's add and remove callbacks while
 * turned on. Unlike that class, it never resets the filter on turn-on, so the last filter received
 * stays in force.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    public class UIObjItemFilterList06 : UIObject
    {
        public InfiniteListPopulator ItemPopulator;
        
        private BackpackContainer _backpack;
        /// <summary>
        /// This is the filter in force until OnItemFilterChanged delivers a different type.
        /// </summary>
        private ItemFilterType _filterType = ItemFilterType.Material;



        private BackpackContainer Backpack
        {
            get
            {
                if (_backpack == null)
                {
                    _backpack = BasePlayerInfoMediator<ContainerMediator>.Instance.GetContainer<BackpackContainer>(_backPackName);
                }
                return _backpack;
            }
        }

        protected override void OnTurnOn()
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback += Refresh;
            BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback += Refresh;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemFilterChanged += OnFileterChanged;
            Refresh();
        }

        protected override void OnTurnOff()
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback -= Refresh;
            BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback -= Refresh;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemFilterChanged -= OnFileterChanged;
        }

        private void Awake()
        {
        }
        private void OnFileterChanged(ItemFilterType type)
        {
            if (_filterType != type)
            {
                _filterType = type;
                Refresh();
            }
        }
        private void OnDestroy()
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback -= Refresh;
            BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback -= Refresh;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemFilterChanged -= OnFileterChanged;
        }
        
        private void Refresh()
        {
            if (Backpack == null)
            {
                CommonLogger.Error("[UIObjItemList.OnAddItem] Cannot find BackpackContainer");
                return;
            }

            if (ItemPopulator == null)
            {
                CommonLogger.Error("[UIObjItemList.OnAddItem] ItemPopulator is null");
                return;
            }

            var _itemList = Backpack.GetItemList(_filterType);
			
			// The selection is removed first, so it is gone even if it is an unworn equip.
			_itemList.Remove(BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem);
			
			// The backward pass means removals do not skip entries. An Equip with any entry in
			// EquipingPos counts as worn and is removed; items of other types are kept. Example:
			// for three equips where only the middle one has a position, two remain.
			for (int i = _itemList.Count - 1; i >= 0; i--)
			{
				if (_itemList[i] is Equip)
				{
					Equip eData = _itemList[i] as Equip;
					if (eData.EquipingPos.Count > 0)
						_itemList.Remove(eData);

				}
			}

            ItemPopulator.InitTableView(_itemList);
        }
    }
}
