/*
 * Shows the backpack items that match the current ItemFilterType in an InfiniteListPopulator,
 * leaving out the item selected in MainUIMediator. While turned on, it rebuilds the list when the
 * container mediator reports an added or removed item and when MainUIMediator announces a new item
 * filter. Turning off or destroying the object unhooks the same three handlers; removing a handler
 * that was never added is a no-op for C# delegates.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    public class UIObjItemFilterList : UIObject
    {
        public InfiniteListPopulator ItemPopulator;

        private ItemFilterType _curFilterType;
        private BackpackContainer _backpack;

        /// <summary>
        /// Looks the backpack up lazily and caches it once found; a null result is looked up again
        /// on the next access.
        /// </summary>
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

            // Any filter other than Decoration falls back to All each time the object turns on, so
            // only Decoration survives a turn-off and turn-on cycle.
            if (_curFilterType != ItemFilterType.Decoration)
                _curFilterType = ItemFilterType.All;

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
        
        private void OnDestroy()
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback -= Refresh;
            BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback -= Refresh;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemFilterChanged -= OnFileterChanged;
        }

        private void OnFileterChanged(ItemFilterType type)
        {
            // A repeated filter type does not trigger a rebuild.
            if (_curFilterType != type)
            {
                _curFilterType = type;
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

            var _itemList = Backpack.GetItemList(_curFilterType);

			// The selected item is dropped from the freshly fetched list so it does not appear
			// among the entries.
			_itemList.Remove(BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem);

            ItemPopulator.InitTableView(_itemList);
        }
    }
}
