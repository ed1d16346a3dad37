/*
 * Tab buttons for the bag, jewelry, avatar and item-slot pages. Each button destroys the current
 * base item list through MainUIMediator and switches the Manager group. The bag tab also builds a
 * new item list from a prefab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace OBDATEC
{
    public class UIObjItemPageButtons : UIObject
    {
        public void OnBagpackBtnClicked()
        {
            // Pressing the bag tab while already on the bag page does nothing, so the list is not
            // torn down and rebuilt.
            if (Manager.NowGroup == "BagPage")
            {
                return;
            }

            // Runs on the downloaded prefab and attaches a list set up for the bag page: all
            // items, single-click filtering.
            ResourceManager.GameObjectCallback Callback = (UnityEngine.GameObject downloadItem, List<object> listParam) =>
            {
                var itemList = downloadItem.AddComponent<UIObjItemList>();
                itemList.ListFilterUIType = OBDATEC.Common.FilterUIType.BegPage;
                itemList.ListType = ItemFilterType.All;
                itemList.CurFilterClickType = FilterClickType.Single;
                itemList.CurPageType = PageType.BegPage;
            };

            // The old list is destroyed before the prefab loads, so only the new list stays
            // subscribed to the mediators.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy();
            StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject, Callback, "ResourcesAB/CommonUINew/BaseItemPage", true));
            Manager.Change("BagPage");
        }

        public void OnJewelryBtnClicked()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy();
            Manager.Change("JewelryPage");
        }

        public void OnAvatarBtnClicked()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy();

            // Avatar data is cleared only when arriving from another page; pressing the avatar tab
            // again keeps it.
            if (Manager.NowGroup != "AvatarPosPage") {
                AvatarManager.Instance.CleanInstance();
            }
            Manager.Change("AvatarPosPage");
        }

        public void OnItemSetBtnClicked()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy();
            Manager.Change("ItemSlotPage1");
        }
    }
}
