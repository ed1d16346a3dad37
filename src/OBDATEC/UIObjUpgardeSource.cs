/*
 * Shows the detail panel for one selected equipment item. TurnOn checks that the item is an Equip
 * and records it both locally and as the shared SelectItem on MainUIMediator. It then fills the
 * name, icon, career, level, enhancement, star and stat widgets, shows the page for the current
 * view mode and plays the opening tweens. The panel toggles between a detail page and an ability
 * page, and the enhance button hands the item to UpgradeRoot before closing. Closing plays the
 * open tween in reverse when there is one and deactivates the object only when that finishes.
 */
using System;
using OBDATEC;
using Zenlebex.Framework.Logging;
using OBDATEC.Common;
using UnityEngine;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class UIObjUpgardeSource : AccessoryItemInfo
    {
        private enum CareerType
        {
            White = 1,
            Black = 2,
        }

        private OBDATEC.Protocol.ItemBase _selectItem;
        public UIObjUpgradeRoot UpgradeRoot;
        public PlayTweenController TweenOpenController;

        public UnityEngine.GameObject EnhanceButtom;

        /// <summary>
        /// Thin entry point; all setup lives in TurnOn.
        /// </summary>
        public void Init(ItemBase item)
        {
            TurnOn(item);
        }

        private int _selectedUpgradeItemID;
        private AccessoryInfoUIType _curInfoItemUIType;
        private bool _currentOperation;



        private Equip _selectEquip;
        public override void TurnOn(ItemBase item)
        {
            // Anything other than an Equip is logged and ignored, leaving the panel and the shared
            // selection unchanged; the rest of the method relies on the Equip cast.
            if (!(item is Equip))
            {
                CommonLogger.Error("[AccessoryItemInfo.TurnOn] Invalid Item");
                return;
            }

            // Other screens, such as the strengthen flow, read this mediator property as the
            // current item.
            BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.SelectItem = item;
            _selectItem = item;
            _selectEquip = item as Equip;
            _selectItemInfo = item;
            _selectedUpgradeItemID = item.ItemID;
            // Every opening starts on the Detail page, whatever mode was left last time.
            _curInfoItemUIType = AccessoryInfoUIType.Detail;

            _currentOperation = _selectEquip.IsEquiping();

            this.ItemName.text = ItemDataUtility.GetItemName(_selectedUpgradeItemID);
            this.ItemIcon.spriteName = ItemDataUtility.GetIconSpriteName(_selectedUpgradeItemID);
            this.TypeIcon.spriteName = ItemDataUtility.GetCareerIcon(GetCareerType(_selectedUpgradeItemID));
            this.ItemLevel.text = ItemDataUtility.GetEquipLevelContent(_selectEquip);
            this.CurrentAndTatalEnhantStatus.text = ItemDataUtility.GetEnhantCurrentAndTotalCountContent(_selectEquip);
            this.EquippingLabel.SetActive(_currentOperation);
            // Text key 848 labels the page button in Detail mode; OnClickedChangePage swaps it
            // with 143.
            this.ButtonPageLabel.text = global::Localization.Get("848");
            ItemDataUtility.SetStar(this.ItemStars, ItemDataUtility.GetItemQuality(item.SrcType, _selectedUpgradeItemID));

            ItemDataUtility.SetEnhantInfo(this.EnhantDescription, _selectEquip);
            ItemDataUtility.SetCombatAttrData(_selectEquip, this.StatusName, this.OriginalStatus);

            // SetCurrentPage depends on _curInfoItemUIType having been reset to Detail above.
            SetCurrentPage();
            SetDifferentValue();
            OnBaseItemInfoTurnOn();
            SetEnchantInfo(_selectedUpgradeItemID, _selectEquip);
            if (this.TweenOpenController != null)
            {
                this.TweenOpenController.PlayTweeners(true);
            }
            if (this.ButtonObject != null)
            {
                // Assigning onClick replaces any earlier handler, so reopening the panel does not
                // stack close handlers.
                UIEventListener.Get(this.ButtonObject).onClick = (blackButton) =>
                {
                    this.OnClickCloseBtn();
                };
            }
            if (ItemStarSetter != null)
                ItemStarSetter.SetNonStar(_selectedUpgradeItemID);
        }

        /// <summary>
        /// With a tween controller the object stays active until the closing tween finishes;
        /// without one it hides at once.
        /// </summary>
        public override void TurnOff()
        {
            if (TweenOpenController != null)
            {
                TweenOpenController.SetOnFinishedEvent(() =>
                {
                    this.gameObject.SetActive(false);
                });
                TweenOpenController.PlayTweeners(false);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }


        public void OnClickedChangePage()
        {
            // Toggles between the two modes; any value other than Detail becomes Detail.
            _curInfoItemUIType = _curInfoItemUIType == AccessoryInfoUIType.Detail ? AccessoryInfoUIType.Ability : AccessoryInfoUIType.Detail;
            this.ButtonPageLabel.text = global::Localization.Get(_curInfoItemUIType == AccessoryInfoUIType.Detail ? "848" : "143");
            SetCurrentPage();
            // The enchant list table is rebuilt only when entering the Ability page.
            if (_curInfoItemUIType == AccessoryInfoUIType.Ability)
            {
                ItemPopulator.InitTableView(ItemDataUtility.GetEnchantListOverview(_selectedUpgradeItemID));
            }
        }

        /// <summary>
        /// The item is passed on before this panel closes, while its selection is still set.
        /// </summary>
        public void OnClickEnhanceBtn()
        {
            this.UpgradeRoot.CreateRoot(_selectItem);
            OnClickCloseBtn();
        }

        public void OnClickCloseBtn()
        {
            TurnOff();
        }

        /// <summary>
        /// Returns the item's CareerLimit, or 0 when the item has no EquipData entry.
        /// </summary>
        private int GetCareerType(int itemID)
        {

            return Common.BaseData<int, EquipData>.Data.ContainsKey(itemID) ? Common.BaseData<int, EquipData>.Data[itemID].CareerLimit : 0;
        }

        private void SetCurrentPage()
        {
            for (int i = 0; i < this.Page.Length; i++)
            {
                // Page indices must match the numeric mode values, so
                // Page[(int)AccessoryInfoUIType.Detail] is the detail page; every other page is
                // hidden.
                this.Page[i].SetActive(i == (int)_curInfoItemUIType ? true : false);
            }
        }

        private void SetDifferentValue()
        {
            var equip = BaseData<int, EquipData>.Data[_selectedUpgradeItemID];
            // EquipPos is converted to EquipPosType by name, so both must use the same member
            // names; Enum.Parse throws if the name is absent. This step expects the item to have
            // an EquipData entry.
            var equips = BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos((EquipPosType)Enum.Parse(typeof(EquipPosType), equip.EquipPos.ToString()));
            // Compares what is currently equipped in that slot with the selected equip and writes
            // the differences into RaiseStatus.
            ItemDataUtility.SetCombatAttrDiff(equips, _selectEquip, RaiseStatus);
        }
        private void OnBaseItemInfoTurnOn()
        {
            // Both branches activate the object and start loading the icon atlas; with a
            // PlayTween, the forward animation also plays and calls OnTweenerForwardFinished when
            // it completes.
            if (this.PlayTween == null)
            {
                this.gameObject.SetActive(true);
                UIAtlasLoader.LoadAtlas(_selectedUpgradeItemID, ItemIcon, this); 
            }
            else
            {
                this.gameObject.SetActive(true);
                UIAtlasLoader.LoadAtlas(_selectedUpgradeItemID, ItemIcon, this); 
                this.PlayTween.onFinished.Add(new EventDelegate(OnTweenerForwardFinished));
                this.PlayTween.Play(true);


            }
        }

        private void SetEnchantInfo(int itemID, Equip equip)
        {
            System.Action action = () =>
            {
                if (AccessoryNewDetail != null)
                {
                    AccessoryNewDetail.TurnOn(itemID, equip, EnhantDescription);
                }
            };

            // Without an equip, the enchant text comes from the item ID alone; with one, it uses
            // _selectEquip rather than the argument. In both cases the optional AccessoryNewDetail
            // is then shown.
            if (equip == null)
            {
                ItemDataUtility.SetEnhantInfo(EnhantDescription, itemID);
                action();
            }
            else
            {
                ItemDataUtility.SetEnhantInfo(EnhantDescription, _selectEquip);
                action();
            }
        }
    }
}
