/*
 * Lists the backpack equipment for one EquipPosType slot, held in FilterType. The slot starts as
 * AccAnkle or whatever the inspector sets. It changes when MainUIMediator raises
 * OnEquipFilterChanged, as UIObjEquipFilter does when its popup value changes. While the object is
 * on, added or removed items also trigger a rebuild. Unlike the other item lists here, this one
 * does not remove the selected item.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    public class UIObjItemFilterList04 : UIObject
    {
        public InfiniteListPopulator ItemPopulator;
        /// <summary>
        /// Because this field is public, an inspector value overrides the default. OnTurnOn never
        /// resets it, so the last slot received is kept across turn-offs.
        /// </summary>
        public EquipPosType FilterType = EquipPosType.AccAnkle;
        
        private BackpackContainer _backpack;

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
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnEquipFilterChanged += OnFileterChanged;
            Refresh();
        }

        protected override void OnTurnOff()
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback -= Refresh;
            BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback -= Refresh;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnEquipFilterChanged -= OnFileterChanged;
        }

        private void Awake()
        {
        }
        
        private void OnDestroy()
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback -= Refresh;
            BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback -= Refresh;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnEquipFilterChanged -= OnFileterChanged;
        }

        private void OnFileterChanged(EquipPosType type)
        {
            // A repeated slot is ignored, so the list is only rebuilt on a real change.
            if (FilterType != type)
            {
                FilterType = type;
                Refresh();
            }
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

            // The list goes to the populator exactly as returned, with no further filtering.
            var _itemList = Backpack.GetEquipList(FilterType);
          
            ItemPopulator.InitTableView(_itemList);
        }
    }
}
