/*
 * Base for backpack item cells. Init stores the item, then shows the cell and calls TurnOn when
 * the item's source type matches the cell's Type, or hides it and calls TurnOff otherwise.
 * Subclasses override those two hooks to attach and detach their own behaviour.
 */
using UnityEngine;
using OBDATEC;

namespace OBDATEC
{
    public class BaseItemCell : MonoBehaviour
    {
        public string IconName;
        public Protocol.ItemType Type;
        public BackpackItemBehavior Parent;

        protected Protocol.ItemBase _itemInfo;

        protected UILabel ItemName
        {
            get
            {
                if (Parent != null) { return null; }
                return null;
            }
        }

        protected UISprite ItemIcon
        {
            // The icon comes from the parent BackpackItemBehavior and is null when no parent is
            // set.
            get { return Parent != null ? Parent.ItemIcon : null; }
        }

        public virtual void Init(Protocol.ItemBase itemInfo)
        {
            _itemInfo = itemInfo;

            if (itemInfo.SrcType == Type)
            {
                gameObject.SetActive(true);
                TurnOn();
            }
            else
            {
                gameObject.SetActive(false);
                TurnOff();
            }
        }

        protected virtual void TurnOn()
        {

        }

        protected virtual void TurnOff()
        {

        }
    }
}
