/*
 * Shows the detail card for one equipment item picked as the reforge source, and lets the player
 * either go on to the reforge confirmation or close the card. TurnOn fills the inherited labels,
 * icons, stars and stat rows from the item tables, and compares the item with whatever is equipped
 * in the same slot. It then opens the page and plays the tweens. TurnOff hides the object once the
 * closing tween ends. OnClickMaxUpBtn hands the item to Root, which closes the source list and
 * opens the confirmation, and then this card closes itself.
 */
using System;
using Zenlebex.Framework.Logging;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;


namespace OBDATEC
{
    public class MaxUpSourceCheck : AccessoryItemInfo
    {
        private enum CareerType
        {
            White = 1,
            Black,
        }

        /// <summary>
        /// 以上由Packack帶入
        /// </summary>
        public MaxUpRoot Root; //MaxUpRoot

      
        public GameObject MaxUpButtom;

        public PlayTweenController TweenController;

        //以下自行定義
        private ItemBase _selectItem;

        private int _selectedMaxUpItemID;
        private AccessoryInfoUIType _curInfoItemUIType;
        private bool _currentOperation;
        //重鑄的裝備
        private Equip _selectEquip;

        /// <summary>
        /// Entry point for callers; it only forwards to TurnOn, so the same Equip check applies.
        /// </summary>
        public void Init(ItemBase item)
        {
            TurnOn(item);
        }

        /// <summary>
        /// Non-Equip items are logged and ignored, which leaves every field and label from the
        /// previous call unchanged. All fields are set before any display call because
        /// SetCurrentPage, SetDifferentValue and SetEnchantInfo read the fields instead of taking
        /// arguments.
        /// </summary>
        public override void TurnOn(ItemBase item)
        {
            if (!(item is Equip))
            {
                CommonLogger.Error("[AccessoryItemInfo.TurnOn] Invalid Item");
                return;
            }
            BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem = item;
            _selectItem = item;
            _selectEquip = item as Equip;
            _selectItemInfo = item;

            _selectedMaxUpItemID = item.ItemID;
            // Each open resets to the Detail page, whatever page was shown last time.
            _curInfoItemUIType = AccessoryInfoUIType.Detail;
            _currentOperation = _selectEquip.IsEquiping();

            ItemName.text = ItemDataUtility.GetItemName(_selectedMaxUpItemID);
            UIAtlasLoader.LoadAtlas(_selectedMaxUpItemID, ItemIcon, this);
            ItemIcon.spriteName = ItemDataUtility.GetIconSpriteName(_selectedMaxUpItemID);
            TypeIcon.spriteName = ItemDataUtility.GetCareerIcon(GetCareerType(_selectedMaxUpItemID));
            ItemLevel.text = ItemDataUtility.GetEquipLevelContent(_selectEquip);
            CurrentAndTatalEnhantStatus.text = ItemDataUtility.GetEnhantCurrentAndTotalCountContent(_selectEquip);
            EquippingLabel.SetActive(_currentOperation);
            ButtonPageLabel.text = Localization.Get("848");
            ItemDataUtility.SetStar(ItemStars, ItemDataUtility.GetItemQuality(item.SrcType, _selectedMaxUpItemID));
            ItemDataUtility.SetEnhantInfo(EnhantDescription, _selectEquip);
            ItemDataUtility.SetCombatAttrData(_selectEquip, StatusName, OriginalStatus);

            SetCurrentPage();
            SetDifferentValue();
            OnBaseItemInfoTurnOn();

            // Without a TweenController the card is shown by OnBaseItemInfoTurnOn alone.
            if (TweenController != null)
            {
                TweenController.PlayTweeners(true);
            }

            SetEnchantInfo(_selectedMaxUpItemID, _selectEquip);
            SetUpBlackButton();

            if (ItemStarSetter != null)
            {
                ItemStarSetter.SetAll(_selectedMaxUpItemID);
            }
        }

        /// <summary>
        /// Hiding waits for the tween's finished event, so with no TweenController the object stays
        /// active.
        /// </summary>
        public override void TurnOff()
        {
            if (TweenController != null)
            {
                TweenController.SetOnFinishedEvent(() => { gameObject.SetActive(false); });
                TweenController.PlayTweeners(false);
            }
        }

        public void OnClickedChangePage()
        {
            // Any type other than Ability switches to Ability, and Ability switches back to
            // Detail.
            _curInfoItemUIType = _curInfoItemUIType == AccessoryInfoUIType.Ability
                ? AccessoryInfoUIType.Detail
                : AccessoryInfoUIType.Ability;
            // The label key depends on whether the new type's numeric value is zero, and
            // SetCurrentPage uses that same numeric value as its Page index.
            ButtonPageLabel.text = Localization.Get(_curInfoItemUIType == 0 ? "848" : "143");
            SetCurrentPage();

            // The enchant overview table is rebuilt only when entering the Ability page.
            if (_curInfoItemUIType == AccessoryInfoUIType.Ability)
            {
                ItemPopulator.InitTableView(ItemDataUtility.GetEnchantListOverview(_selectedMaxUpItemID));
            }
        }

        /// <summary>
        /// Order matters: Root closes the source list and opens the confirmation with the selected
        /// item before this card starts its closing tween.
        /// </summary>
        public void OnClickMaxUpBtn()
        {
            Root.SourceSelectListTurnOff();
            Root.SetUpMaxUpConfrim(_selectItem);
            TurnOff();
        }

        public void OnClickCloseBtn()
        {
            TurnOff();
        }

        /// <summary>
        /// Returns 0 when the item has no EquipData row, and that 0 is passed to GetCareerIcon
        /// unchanged.
        /// </summary>
        private int GetCareerType(int itemID)
        {
            return BaseData<int, EquipData>.Data.ContainsKey(itemID)
                ? BaseData<int, EquipData>.Data[itemID].CareerLimit
                : 0;
        }

        #region legacyCode

        /// <summary>
        /// Only the Page entry whose index equals the numeric value of the current page type is
        /// active. If that value is outside the array, no page is active.
        /// </summary>
        private void SetCurrentPage()
        {
            for (int i = 0; i < Page.Length; i++)
                Page[i].SetActive(i == (int) _curInfoItemUIType ? true : false);
        }

        private void SetDifferentValue()
        {
            // Indexer lookup with no key check, so the selected item must have an EquipData row.
            EquipData equipData = BaseData<int, EquipData>.Data[_selectedMaxUpItemID];
            // Enum.Parse on the string form of EquipPos accepts either a member name or a numeric
            // value. The resulting slot's equipped item is compared with the selection to fill
            // RaiseStatus.
            EquipPosType equipPosType = (EquipPosType) Enum.Parse(typeof (EquipPosType), equipData.EquipPos.ToString());
            Equip t = BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos(equipPosType);
            ItemDataUtility.SetCombatAttrDiff(t, _selectEquip, RaiseStatus);
        }

        private void OnBaseItemInfoTurnOn()
        {
            // Both paths activate the object; only the tween path reloads the icon atlas and plays
            // the forward tween.
            if (PlayTween == null)
            {
                gameObject.SetActive(true);
                return;
            }
            gameObject.SetActive(true);
            UIAtlasLoader.LoadAtlas(_selectedMaxUpItemID, ItemIcon, this);
            // Registers OnTweenerForwardFinished to run when the forward tween ends.
            PlayTween.onFinished.Add(new EventDelegate(OnTweenerForwardFinished));
            PlayTween.Play(true);
        }

        private void SetUpBlackButton()
        {
            if (ButtonObject != null)
            {
                // Assigning onClick rather than adding to it keeps a single close handler on the
                // backdrop button across repeated TurnOn calls.
                UIEventListener.Get(ButtonObject).onClick = delegate { OnClickCloseBtn(); };
            }
        }

        private void SetEnchantInfo(int itemID, Equip equip)
        {
            Action setEnchantDetail = () =>
            {
                if (AccessoryNewDetail != null)
                {
                    AccessoryNewDetail.TurnOn(itemID, equip, EnhantDescription);
                }
            };

            // With no Equip, the enchant text is built from the item ID alone; otherwise it comes
            // from the _selectEquip field, not the equip argument. Both paths then refresh
            // AccessoryNewDetail when it is assigned.
            if (equip == null)
            {
                ItemDataUtility.SetEnhantInfo(EnhantDescription, itemID);
                setEnchantDetail();
            }
            else
            {
                ItemDataUtility.SetEnhantInfo(EnhantDescription, _selectEquip);
                setEnchantDetail();
            }
        }

        #endregion
    }
}
