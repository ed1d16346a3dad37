/*
 * Shows the backpack avatar items for the body position selected on the main UI. A short press on
 * an entry opens SubAvatarCompareController for that item, and the list rebuilds through Refresh
 * when the mediator raises its list-update delegate.
 */
using UnityEngine;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class UIObjSubAvatarList : UIBaseItemList
    {
        [HideInInspector]
        public int CurrentEquipSubAvatarID;

        private OBDATEC.Protocol.ItemBase _clickItem;
        private int _clickItemIndex;
        private int _clickItemPos;

        /// <summary>
        /// Removes the event subscriptions, then rebuilds; the attribute also exposes it in the
        /// inspector context menu.
        /// </summary>
        [ContextMenu("Refresh")]
        public void Refresh()
        {
            SetEvent(false);
            OnTurnOn();
        }

        protected override void OnTurnOn()
        {
            base.OnTurnOn();
            // A "Head" selection lists hair items; any other selection name is mapped to a
            // position type through MapKeyToPosType.
            if (BasePlayerInfoMediator<MainUIMediator>.Instance.SelectObject.ToString() != "Head")
            {
                CastArrayListToItemBase(BackPack.GetAvatarList((Common.AvatarPosType)Common.AvatarDataType.MapKeyToPosType[BasePlayerInfoMediator<MainUIMediator>.Instance.SelectObject.ToString()]));
            }
            else
            {
                CastArrayListToItemBase(BackPack.GetAvatarList((Common.AvatarPosType)Common.AvatarDataType.MapKeyToPosType["Hair"]));
            }

            // Sorts by the current filter and page type, filters against the behaviour and filter
            // lists, then refills the infinite list.
            RefreshInfiniteList(GetFilterItemDataList(ItemSortUtility.GetSortedItemData(ItemFilter.CurFilterType, _backPackList, CurPageType), _behaviorList, _filterItemList));
        }

        protected override void OnUIPressButtonClicked(int buttonIndex, int itemID, int itemPos, int curPressType)
        {
            Protocol.ItemBase item = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem(_backPackName, itemPos);
            if (curPressType == (int)UIPressButton.ActionType.Short)
            {
                if(BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.ItemPos != -1)
                {
                    SubAvatarCompareController.Instance.Init(itemPos);
                }
                else
                {
                    SubAvatarCompareController.Instance.Init(itemPos);
                }
            }
        }

        /// <summary>
        /// Destroys the GameObject once the item tween finishes playing forward.
        /// </summary>
        protected override void OnUIBaseItemListDestroy()
        {
            ItemTweener.onFinished.Add(new EventDelegate(() => { Destroy(gameObject); }));
            ItemTweener.Play(true);
            base.OnUIBaseItemListDestroy();
        }

        protected override void SetEvent(bool value)
        {
            if(value)
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnSubAvatarUpdate += OnSubAvatarUpdate;
                BasePlayerInfoMediator<MainUIMediator>.Instance.UpdateSubAvatarList += Refresh;
            }
            else
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnSubAvatarUpdate -= OnSubAvatarUpdate;
                BasePlayerInfoMediator<MainUIMediator>.Instance.UpdateSubAvatarList -= Refresh;
            }

            base.SetEvent(value);
        }

        /// <summary>
        /// Removes this list's subscriptions through SetEvent(false), which also passes false to
        /// the base class.
        /// </summary>
        protected override void OnDestroy()
        {
            SetEvent(false);
        }
        private void OnSubAvatarUpdate()
        {
            if(SubAvatarCompareController.Instance == null)
            {
                Refresh();
            }
        }
    }
}
