/*
 * Runs the reforge confirmation step for one equipment item. It shows current and post-reforge
 * stats side by side, lets the player pick a material, checks the reforge cap, the material and
 * the money, and sends the reforge request. Init must run first: it clears any earlier material
 * choice, fills the panels in TextSetUp, and publishes the cost to MainUIMediator in SetUpMoney,
 * which OnMaxUpClick later compares against the player's money. The material arrives from Root's
 * material list through SetUpCellSet. Confirming the two-button dialog calls ExecuteMaxUp, and
 * cancelling hands control back to Root's source list.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;


namespace OBDATEC
{
    public class MaxUpSourceConfrim : MonoBehaviour
    {
        public InfoUIType Type = InfoUIType.Accessory;

        /// <summary>
        /// 以上由Packack帶入
        /// </summary>
        public MaxUpRoot Root; //MaxUpRoot

        public UILabel[] ItemNames;

        public UISprite[] ItemIcons;

        public UISprite[] ItemStarsLeft;

        public UISprite[] ItemStarsRight;

        public GameObject EquippingLabel;

        public UILabel ItemLevel;

        public UISprite TypeIcon;

        public UILabel[] StatusNameLeft;
        public UILabel[] OriginalStatusLeft;
        public UILabel[] RaiseStatusLeft;

        public UILabel[] StatusNameRight;
        public UILabel[] OriginalStatusRight;
        public UILabel[] RaiseStatusRight;
        public UILabel[] AddStatusRight;
        public UILabel OrignalLevel;
        public UILabel NewLevel;
        public UILabel MaxLevel;
        public UILabel MaterialInfo;
        public UILabel SelectButtonInfoLabel;
        public GameObject SelectSet;
        public GameObject CellSet;
        public PlayTweenController TweenController;
        public GameObject BlackButton;
        public StarSetter LeftStarSetter;
        public StarSetter RightStarSetter;

        //以下自行定義
        private ItemBase _currentItem;
        private Dictionary<string, float> _attrAddOrigList = new Dictionary<string, float>();
        private Dictionary<string, float> _attrAddNewList = new Dictionary<string, float>();
        private int _curItemID;
        private bool _curOperation;
        private Equip _selectEquip;
        private int _needMoney;

        /// <summary>
        /// Clearing the mediator's material list keeps a material chosen in an earlier session from
        /// being sent with this item. SelectSet is shown and CellSet hidden until SetUpCellSet
        /// receives a new choice.
        /// </summary>
        public void Init(ItemBase item)
        {
            gameObject.SetActive(true);
            _currentItem = item;
            SelectSet.SetActive(true);
            CellSet.SetActive(false);

            BasePlayerInfoMediator<MainUIMediator>.Instance.CleanMaterialItem();
            TextSetUp();
            SetUpMoney();

            if (TweenController != null)
            {
                TweenController.PlayTweeners(true);
            }

            // Assigning onClick replaces any earlier handler, so reopening the panel does not
            // stack cancel handlers.
            if (BlackButton)
            {
                UIEventListener.Get(BlackButton).onClick = delegate { OnCancelClick(); };
            }
        }

        public void OnMaxUpClick()
        {
            // The checks run in a fixed order, and the first failure sends its own system message.
            // First the reforge count must be below the EquipData cap, then at least one material
            // must be selected, then Money must be at least the StrengNeedMoney set by SetUpMoney.
            // Only when all three pass does the dialog open, with the item name as its format
            // argument and ExecuteMaxUp as its callback.
            if (_selectEquip.ReforgeNum < BaseData<int, EquipData>.Data[_selectEquip.ItemID].ReforgeNum)
            {
                if (BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList.Count > 0)
                {
                    if (BasePlayerInfoMediator<MainUIMediator>.Instance.Money >=
                        BasePlayerInfoMediator<MainUIMediator>.Instance.StrengNeedMoney)
                    {
                        //使用時會消耗重鑄素材，重鑄無法回復\n是否確定要重鑄[{0}]？
                        Message2ButtonManager.Instance.Init(
                            "386",
                            "541",
                            new OnClickEvt(this.ExecuteMaxUp),
                            new object[] { ItemDataUtility.GetItemName(_curItemID) }
                            );
                    }
                    else
                    {
                        MessageManager.Instance.SendMessage(SystemMessageType.MoneyNotEnough);
                    }
                }
                else
                {
                    MessageManager.Instance.SendMessage(SystemMessageType.MeterialNotenough);
                }
            }
            else
            {
                MessageManager.Instance.SendMessage(SystemMessageType.EvolutionMax);
            }
        }

        public void OnSelectClick()
        {
            Root.MaterialSelectListTurnOn();
        }

        /// <summary>
        /// Undoes Init's material state and reopens Root's source list. The panel is hidden only
        /// when the closing tween finishes, so without a TweenController it stays active.
        /// </summary>
        public void OnCancelClick()
        {
            SelectSet.SetActive(true);
            CellSet.SetActive(false);
            BasePlayerInfoMediator<MainUIMediator>.Instance.CleanMaterialItem();
            Root.SourceListReTurnOn();

            if (TweenController != null)
            {
                TweenController.SetOnFinishedEvent(() => { gameObject.SetActive(false); });
                TweenController.PlayTweeners(false);
            }
        }

        /// <summary>
        /// Receives the chosen material and swaps the empty select slot for CellSet. The material
        /// is shown only if a child named NewItemCell with a SingalCell component exists.
        /// </summary>
        public void SetUpCellSet(ItemBase item)
        {
            SelectSet.SetActive(false);
            CellSet.SetActive(true);
            Transform cell = CellSet.transform.Find("NewItemCell");
            if (cell && cell.GetComponent<SingalCell>())
            {
                cell.GetComponent<SingalCell>().Init(item);
            }
        }

        /// <summary>
        /// Expects the item passed to Init to be an Equip, since _selectEquip is used without a
        /// null check. Left and right panels get the same name, icon, stars and base stats. The
        /// left raise labels are cleared, and the right ones get the max-up difference.
        /// </summary>
        private void TextSetUp()
        {
            _selectEquip = _currentItem as Equip;
            _curItemID = _currentItem.ItemID;
            _curOperation = _selectEquip.IsEquiping();

            foreach (UILabel name in ItemNames)
            {
                name.text = ItemDataUtility.GetItemName(_curItemID);
            }

            foreach (UISprite icon in ItemIcons)
            {
                icon.spriteName = ItemDataUtility.GetIconSpriteName(_curItemID);
                UIAtlasLoader.LoadAtlas(_curItemID, icon, this);
            }

            TypeIcon.spriteName = ItemDataUtility.GetCareerIcon(GetCareerType(_curItemID));
            ItemLevel.text = ItemDataUtility.GetEquipLevelContent(_selectEquip);

            ItemDataUtility.SetStar(ItemStarsLeft, ItemDataUtility.GetItemQuality(_currentItem.SrcType, _curItemID));
            ItemDataUtility.SetStar(ItemStarsRight, ItemDataUtility.GetItemQuality(_currentItem.SrcType, _curItemID));

            ItemDataUtility.SetCombatAttrData(_selectEquip, StatusNameLeft, OriginalStatusLeft);
            ItemDataUtility.SetCombatAttrData(_selectEquip, StatusNameRight, OriginalStatusRight);

            foreach (UILabel label in RaiseStatusLeft)
            {
                label.text = string.Empty;
            }

            ItemDataUtility.SetMaxUpAttrDiff(_selectEquip, RaiseStatusRight, AddStatusRight);
            // ReforgeData rows are read at ReforgeNum + 1 for the current level cap and at
            // ReforgeNum + 2 for the next one. For example, with ReforgeNum 2 and a limit of 3,
            // the labels show rows 3 and 4. At the limit both labels show the same row, so no
            // increase is displayed.
            int reforgeMaxLimit = BaseData<int, EquipData>.Data[_selectEquip.ItemID].ReforgeNum;
            if (_selectEquip.ReforgeNum < reforgeMaxLimit)
            {
                OrignalLevel.text = "Lv." + BaseData<int, ReforgeData>.Data[_selectEquip.ReforgeNum + 1].LevelLimit;
                NewLevel.text = "Lv." + BaseData<int, ReforgeData>.Data[_selectEquip.ReforgeNum + 2].LevelLimit;
            }
            else
            {
                OrignalLevel.text = "Lv." + BaseData<int, ReforgeData>.Data[_selectEquip.ReforgeNum + 1].LevelLimit;
                NewLevel.text = "Lv." + BaseData<int, ReforgeData>.Data[_selectEquip.ReforgeNum + 1].LevelLimit;
            }

            // The overall cap comes from row reforgeMaxLimit + 1, the row reached after the last
            // allowed reforge; with a limit of 3 that is row 4.
            MaxLevel.text = "（最大上限Lv. " + BaseData<int, ReforgeData>.Data[reforgeMaxLimit + 1].LevelLimit + "）";

            if (MaterialInfo != null)
            {
                //使用[{0}]進行重鑄，最大可重鑄次數{1}次
                string info = string.Format(Localization.Get("915"), ItemDataUtility.GetItemName(_curItemID), reforgeMaxLimit);
                MaterialInfo.text = info;
            }

            EquippingLabel.SetActive(_selectEquip.IsEquiping());

            if (LeftStarSetter != null)
            {
                LeftStarSetter.SetAll(_curItemID);
            }

            if (RightStarSetter != null)
            {
                RightStarSetter.SetAll(_curItemID);
            }
        }

        private int GetCareerType(int itemID)
        {
            return BaseData<int, EquipData>.Data.ContainsKey(itemID)
                ? BaseData<int, EquipData>.Data[itemID].CareerLimit
                : 0;
        }

        private void SetUpMoneyText()
        {
        }

        /// <summary>
        /// A false result means the dialog was declined, and nothing is sent. The request carries
        /// two container positions: the item being reforged, then the first selected material.
        /// Later entries in MaterialItemList are not sent.
        /// </summary>
        private void ExecuteMaxUp(bool result)
        {
            if (result)
            {
                Root.BaseItem = _currentItem;
                long[] pos = new long[2];
                pos[0] = _currentItem.Container.ContainerPos;
                pos[1] = BasePlayerInfoMediator<MainUIMediator>.Instance.MaterialItemList[0].Container.ContainerPos;
                BasePlayerInfoMediator<ContainerMediator>.Instance.SendRecastingEquip(pos);
            }
        }

        /// <summary>
        /// Maps the item's EquipData quality to one of the five Recast_Money values. A quality with
        /// no case leaves _needMoney at its previous value, which is 0 on first use.
        /// </summary>
        private void SetUpMoney()
        {
            switch (BaseData<int, EquipData>.Data[_currentItem.ItemID].Quality)
            {
                case (int) ItemQualityType.Common:
                    _needMoney = BaseData<string, Constant>.Data["Recast_Money"].Value01;
                    break;
                case (int) ItemQualityType.CraftCommon:
                    _needMoney = BaseData<string, Constant>.Data["Recast_Money"].Value02;
                    break;
                case (int) ItemQualityType.Uncommon:
                    _needMoney = BaseData<string, Constant>.Data["Recast_Money"].Value03;
                    break;
                case (int) ItemQualityType.UncommonA:
                    _needMoney = BaseData<string, Constant>.Data["Recast_Money"].Value04;
                    break;
                case (int) ItemQualityType.Rare:
                    _needMoney = BaseData<string, Constant>.Data["Recast_Money"].Value05;
                    break;
            }

            // OnMaxUpClick checks Money against this published value.
            BasePlayerInfoMediator<MainUIMediator>.Instance.StrengNeedMoney = _needMoney;
        }
    }
}
