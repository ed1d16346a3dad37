/*
 * Shows a localized stack caption and the item's current count, and keeps that count current by
 * hooking Refresh to the container's add and remove callbacks while the cell is on.
 */
using UnityEngine;
using OBDATEC;

namespace OBDATEC
{
    public class ItemCell : BaseItemCell
    {
        public UILabel StackLabel;
        public UILabel StackLabelNum;

        public void Refresh()
        {
            if (StackLabel != null)
            {
                StackLabel.text = Localization.Get("225") + "：";
            }
            //顯示數字
            if (StackLabelNum != null)
            {
                // The count comes from the base class's _itemInfo, so Refresh expects an item to
                // be set before TurnOn calls it.
                StackLabelNum.text = _itemInfo.GetItemNum().ToString();
                CheckOnTransacation();
            }
        }

        protected override void TurnOn()
        {
            // Clears the previous item's text before the first Refresh.
            if (StackLabel != null) StackLabel.text = string.Empty;
            if (StackLabelNum != null) StackLabelNum.text = string.Empty;

            // The count is refreshed when any item is added or removed.
            BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback += Refresh;
            BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback += Refresh;

            Refresh();
        }

        protected override void TurnOff()
        {
            // Removes the same two handlers TurnOn added, so the mediator stops calling Refresh on
            // a cell that is off.
            BasePlayerInfoMediator<ContainerMediator>.Instance.AddItemCallback -= Refresh;
            BasePlayerInfoMediator<ContainerMediator>.Instance.RemoveItemCallback -= Refresh;
        }

        void CheckOnTransacation()
        {
        }
    }
}
