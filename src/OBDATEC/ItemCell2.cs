/*
 * Item cell that shows a material's stack count, refreshed on TurnOn and on each add or remove
 * event of the container mediator while turned on.
 */
using UnityEngine;
using OBDATEC;

namespace OBDATEC
{
    public class ItemCell2 : BaseItemCell
    {
        public UILabel StackLabel;

        public void Refresh()
        {
            // MaterialItemList and MaterialCountList are read as parallel lists: the count at the
            // matching item ID's index goes into the label. With no match the label keeps its
            // text; with several, the last one wins.
            for (int i = 0; i < BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Count; i++)
            {
                if (_itemInfo.ItemID == BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList[i].ItemID)
                {
                    StackLabel.text = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialCountList[i].ToString();
                }
            }            
        }

        protected override void TurnOn()
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback += Refresh;
            BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback += Refresh;
            Refresh();
        }

        protected override void TurnOff()
        {
            BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback -= Refresh;
            BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback -= Refresh;
        }       
    }
}
