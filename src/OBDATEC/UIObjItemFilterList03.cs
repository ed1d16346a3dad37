/*
 * Lists the backpack equipment that matches the item selected in MainUIMediator: same EquipPosType
 * slot, same EquipData quality, and without the selection itself. Slot and quality are read from
 * the selection on every Refresh rather than taken from a filter event. Refresh runs on turn-on
 * and whenever the container mediator reports an added or removed item while the object is on.
 */
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    public class UIObjItemFilterList03 : UIObject
    {
        public InfiniteListPopulator ItemPopulator;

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
            Refresh();
        }

        protected override void OnTurnOff()
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback -= Refresh;
            BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback -= Refresh;
        }

        private void Awake()
        {

        }
        
        private void OnDestroy()
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback -= Refresh;
            BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback -= Refresh;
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
			
			// Needs a selected item with an EquipData row. Without a selection there is nothing
			// to list; an unknown id throws here.
			ItemBase selected = BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem;
			if (selected == null)
			{
				return;
			}
			EquipData eData = BaseData<int, EquipData>.Data[selected.ItemID];
			// The slot number goes through its string form so that Enum.Parse can yield the
			// matching EquipPosType member.
			string pos = eData.EquipPos.ToString();
			// EquipPos must be an EquipPosType number, or Enum.Parse throws.
			EquipPosType type = (EquipPosType)System.Enum.Parse(typeof(EquipPosType), pos);
			int Quali = eData.Quality;
			
            var _itemList = Backpack.GetEquipList(type);
			
			_itemList.Remove(BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem);
			
			
			// Walking backwards keeps the remaining indices valid after RemoveAt. Example: with a
			// selection of quality 3 and list qualities [3, 2, 3], two entries remain. Every
			// listed item also needs an EquipData row, or the lookup throws.
			for (int i = _itemList.Count - 1; i >= 0; i--)
			{
				if (BaseData<int, EquipData>.Data[(_itemList[i] as ItemBase).ItemID].Quality != Quali)
				{
					_itemList.RemoveAt(i);
					continue;
				}
			}
          	// When any early return above fires, this call is skipped and the populator keeps
          	// showing its previous contents.
          	ItemPopulator.InitTableView(_itemList);
        }
    }
}
