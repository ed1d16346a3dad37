/*
 * Displays MainUIMediator.MaterialItemList in an InfiniteListPopulator and appends each item
 * picked through OnItemBtnSelected, unless that item is already listed. OnStreng empties only the
 * view; the shared list is left intact and reappears on the next Refresh, for example when the
 * object turns on again.
 */
using System.Collections;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class UIObjMaterialList : UIObject
    {
        public InfiniteListPopulator ItemPopulator;
        

        protected override void OnTurnOn()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemBtnSelected += OnItemSelect;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnStreng += OnStreng;
            Refresh();
        }

        protected override void OnTurnOff()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemBtnSelected -= OnItemSelect;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnStreng -= OnStreng;
        }
        
        private void OnDestroy()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemBtnSelected -= OnItemSelect;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnStreng -= OnStreng;
        }

        private void OnStreng()
        {
            ArrayList data = new ArrayList();
            // Passing a fresh empty list blanks the view.
            ItemPopulator.InitTableView(data);
        }

        private void OnItemSelect(ItemBase item)
        {
            bool isContainer = false;
            // This is a linear scan using ==. Picking an item that is already in the list leaves
            // it in place rather than toggling it off.
            for (int i = 0; i < BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Count; i++)
            {
                if (item == BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList[i])
                {
                    isContainer = true;
                    break;
                }
            }
            if (!isContainer)
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Add(item);
                Refresh();
            }

        }

        private void Refresh()
        {
            // A new ArrayList is built on each call, so the populator receives a collection
            // separate from the mediator's list.
            ArrayList data = new ArrayList();
            for (int i = 0; i < BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Count; i++)
            {
                data.Add(BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList[i]);
            }
            ItemPopulator.InitTableView(data);
        }
    }
}
