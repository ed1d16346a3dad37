/*
 * Drives the panel where the player chooses a max-up material. Init shows the panel and
 * asynchronously instantiates the shared item-page prefab under it. The prefab callback attaches
 * and configures a MaxUpMaterialList that points back here. Init also fills the owned money label
 * and the cost label, which is taken from the selected equip's quality. A pick in the list comes
 * back through SetUpCellSet, which forwards it to the root, and through OnCloseClick, which tears
 * the list down and hides the panel after the closing tween.
 */
using Zenlebex.Framework;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class MaxUpMaterialSelect : MonoBehaviour
    {
        private const string _curPrefabPath = "ResourcesAB/CommonUINew/";

        public MaxUpRoot Root;

        public UILabel OwnMoney;

        public UILabel NeedMoney;

        public PlayTweenController TweenController;

        [HideInInspector]
        public MaxUpMaterialList MaterialList;

        /// <summary>
        /// Cost shown in NeedMoney, taken from the Recast_Money constant in SetUpMoney.
        /// </summary>
        private int _needMoney;

        public void Init()
        {
            base.gameObject.SetActive(true);
            // The list page is instantiated asynchronously, so MaterialList is still unset until
            // BegPageCallback runs.
            StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(base.gameObject, BegPageCallback, "ResourcesAB/CommonUINew/BaseItemPage", base.gameObject.name, true));
            OwnMoney.text = BasePlayerInfoMediator<MainUIMediator>.Instance.Money.ToString();
            SetUpMoney();
            if (TweenController != null)
            {
                TweenController.PlayTweeners(true);
            }
        }

        /// <summary>
        /// The mediator is told the item list is going away before the panel hides.
        /// </summary>
        public void OnCloseClick()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnBaseItemListDestroy();
            if (TweenController != null)
            {
                TweenController.SetOnFinishedEvent(delegate
                {
                    // Deactivation waits until the reverse tween ends, so the closing animation is
                    // visible.
                    base.gameObject.SetActive(false);
                });
                TweenController.PlayTweeners(false);
            }
        }

        /// <summary>
        /// Passes the picked material through MaxUpRoot to the confirm panel's cell.
        /// </summary>
        public void SetUpCellSet(ItemBase item)
        {
            Root.SetUpCellSet(item);
        }

        /// <summary>
        /// Equip quality 1 to 5 picks Value01 to Value05 of the Recast_Money constant; for example,
        /// quality 3 uses Value03. Any other quality leaves _needMoney unchanged, which is 0 on the
        /// first call.
        /// </summary>
        private void SetUpMoney()
        {
            switch (BaseData<int, EquipData>.Data[BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem.ItemID].Quality)
            {
                case 1:
                    _needMoney = BaseData<string, Constant>.Data["Recast_Money"].Value01;
                    break;
                case 2:
                    _needMoney = BaseData<string, Constant>.Data["Recast_Money"].Value02;
                    break;
                case 3:
                    _needMoney = BaseData<string, Constant>.Data["Recast_Money"].Value03;
                    break;
                case 4:
                    _needMoney = BaseData<string, Constant>.Data["Recast_Money"].Value04;
                    break;
                case 5:
                    _needMoney = BaseData<string, Constant>.Data["Recast_Money"].Value05;
                    break;
            }
            NeedMoney.text = _needMoney.ToString();
        }

        /// <summary>
        /// The list's filter UI, item type and page type are set right after AddComponent, so the
        /// list is configured before it is used.
        /// </summary>
        private void BegPageCallback(GameObject downloadedGameObject, System.Collections.Generic.List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                MaterialList = downloadedGameObject.AddComponent<MaxUpMaterialList>();
                MaterialList.ListFilterUIType = FilterUIType.MaxUpPage;
                MaterialList.ListType = ItemFilterType.Decoration;
                MaterialList.CurPageType = PageType.BegPage;
                MaterialList.MaterialSelect = base.gameObject.GetComponent<MaxUpMaterialSelect>();
            }
            else
            {
                // When the prefab fails to load, no list is attached and only an error is logged.
                Debug.LogError("[UIObjMaterialSelect.BegPageCallback] downloadedGameObject is null. GameObject : " + base.gameObject.name);
            }
        }
    }
}
