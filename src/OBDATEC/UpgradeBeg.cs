/*
 * Shows and hides the list used to pick the item to upgrade. Start and TurnOnList load the list
 * page prefab asynchronously. BegPageCallback then adds a UIObjEnhanceItemList to the page and
 * sets a single-click decoration filter, the upgrade root and IsCloseUpgradeRoot set to true.
 * TurnOffList clears that flag and tells the mediator that the list is being destroyed.
 */
using Zenlebex.Framework;
using UnityEngine;

namespace OBDATEC
{
    public class UpgradeBeg : MonoBehaviour 
    {
        public UIObjUpgradeRoot UpgradeRoot;

        [HideInInspector]
        public UIObjEnhanceItemList EnhanceItemList;
        private const string _curPrefabLocal  = "ResourcesAB/CommonUINew/BaseItemPage";

        public void TurnOnList()
        {
            StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject,
                BegPageCallback, _curPrefabLocal, gameObject.name));
        }

        public void TurnOffList()
        {
            // EnhanceItemList is only assigned in BegPageCallback, so this needs an earlier
            // successful load.
            EnhanceItemList.IsCloseUpgradeRoot = false;
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy();
        }

        private void Start()
        {
            TurnOnList();
        }

        private void BegPageCallback(GameObject downloadedGameObject, System.Collections.Generic.List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                EnhanceItemList = downloadedGameObject.AddComponent<UIObjEnhanceItemList>();
                EnhanceItemList.ListFilterUIType = Common.FilterUIType.EnhanceSelectList;
                EnhanceItemList.ListType = ItemFilterType.Decoration;
                EnhanceItemList.CurPageType = PageType.BegPage;
                EnhanceItemList.CurFilterClickType = FilterClickType.Single;
                EnhanceItemList.UpgradeRoot = UpgradeRoot;
                EnhanceItemList.IsCloseUpgradeRoot = true;
            }
            else
            {
                Debug.LogError("[UIObjMaterialSelect.BegPageCallback] downloadedGameObject is null. GameObject : " + gameObject.name);
            }
        }
    }
}
