/*
 * Binds one BegPageCellData to a backpack cell: labels, equip and new/available markers, type
 * icon, stars and icon, and sets up its press button. Init registers the cell with the list
 * populator under its container position. The order/quantity badge is read from
 * ItemDataUtility.ItemPosToOrderAndQuantityData keyed by that position, falling back to the cell
 * data's own values when IsItemSelectInfoOn is set. Clicks forward index, position and item ID to
 * MainUIMediator.
 */
using UnityEngine;
using Zenlebex.Framework.Logging;
using OBDATEC.Common;

namespace OBDATEC
{
    public class BackPackItemBehaviorNew : InfiniteItemBehavior
    {
        public UILabel ItemName;
        public UILabel ItemDescription;
        public UISprite ItemIcon;
        public UISprite TypeIcon;
        public UISprite[] ItemStars;

        public GameObject NewIcon;
        public GameObject AvailableIcon;
        public GameObject ItemEquipObject;
        public GameObject ItemSubEquipObject;
        public GameObject ItemSelectObject;

	    public UILabel OrderNumber;
        public UILabel ItemQuantity;

        /// <summary>
        /// Reads the cell data without a null check, so it is usable only after a successful Init.
        /// </summary>
        public int OrderNumberData
        {
            get
            {
                return _curCellData.OrderNumber;
            }
        }

        /// <summary>
        /// Empty before any valid Init.
        /// </summary>
        public string ItemID
        {
            get
            {
                if (_curCellData != null)
                {
                    return _curCellData.ItemID.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public  UIPressButton ItemButton;

        private const string _filePath = "ResourcesAB/Atlas/";

        private BegPageCellData _curCellData;
        private string _curAtlasName;

        public override void Init(object data)
        {
            // Invalid data leaves every widget and the previously stored cell data unchanged.
            if (!(data is BegPageCellData) || data == null)
            {
                CommonLogger.Error("[BackPackItemBehaviorNew.Init] Data is invalid");
                return;
            }

            _curCellData = data as BegPageCellData;

            _curAtlasName = ItemDataUtility.GetAtlasName(_curCellData.ItemType, _curCellData.ItemID);

            ItemName.text = _curCellData.ItemName;

            ItemDescription.text = _curCellData.ItemStatus;

            ItemEquipObject.SetActive(_curCellData.IsEquipping);
            UIUtility.ObjectSetActive(ItemSubEquipObject, _curCellData.IsSubEquipping, null);

            TypeIcon.spriteName = ItemDataUtility.GetTypeIconSpriteName(_curCellData.CurrentFilterUIType, _curCellData.FilterType);

            NewIcon.SetActive(_curCellData.IsOpenNewIcon);
            AvailableIcon.SetActive(_curCellData.IsOpenAvailableIcon);

            // The button receives this cell's data index together with item ID and container
            // position, using the delegate execute type.
            ItemButton.SetButtonIndexAndExecuteType(this.ItemDataIndex, _curCellData.ItemID, _curCellData.ItemContainerPos, PressExecuteType.UseDelegate);
			
            // Lets the populator find this cell by container position.
            ListPopulator.SetItemContainerPosData(_curCellData.ItemContainerPos, this);
            ItemSelectObject.SetActive(_curCellData.IsItemSelectInfoOn);
            ItemIcon.spriteName = _curCellData.ItemIcon;

            ItemDataUtility.SetStar(ItemStars, _curCellData.ItemQuality);

            UIAtlasLoader.LoadAtlas(_curCellData.ItemID, ItemIcon, this);

            // A map entry wins over the cell data; when neither applies, the badge labels keep
            // their previous text.
            if (ItemDataUtility.ItemPosToOrderAndQuantityData.ContainsKey(_curCellData.ItemContainerPos))
            {
                SetOrderAndQuantity(ItemDataUtility.ItemPosToOrderAndQuantityData[_curCellData.ItemContainerPos].Order, ItemDataUtility.ItemPosToOrderAndQuantityData[_curCellData.ItemContainerPos].Quantity);
            }
            else if (_curCellData.IsItemSelectInfoOn)
            {
                SetOrderAndQuantity(_curCellData.OrderNumber, _curCellData.ItemQuantity);
            }
        }

        public void SetSelectObjectActive(bool value)
        {
            if (ItemSelectObject != null)
            {
                ItemSelectObject.SetActive(value);
            }

        }

        /// <summary>
        /// Shows the map entry for this cell's position and activates the selection object; without
        /// an entry nothing changes. Requires a prior Init.
        /// </summary>
        public void UpgradeSetOrderAndQuantity(int order, int quantity)
        {
            if (ItemDataUtility.ItemPosToOrderAndQuantityData.ContainsKey(_curCellData.ItemContainerPos))
            {
                SetOrderAndQuantity(ItemDataUtility.ItemPosToOrderAndQuantityData[_curCellData.ItemContainerPos].Order, ItemDataUtility.ItemPosToOrderAndQuantityData[_curCellData.ItemContainerPos].Quantity);
                SetSelectObjectActive(true);
            }
        }

        /// <summary>
        /// Orders are shown one-based: order 0 displays "1", and the default -1 from
        /// BegPageCellData displays "0". Both labels are required; otherwise it logs and shows
        /// nothing.
        /// </summary>
        public void SetOrderAndQuantity(int order, int quantity)
        {
            if (OrderNumber == null || ItemQuantity == null)
            {
                CommonLogger.Error("[BackPackItemBehaviorNew.SetOrderAndQuantity] Label is null");
                return;
            }

            OrderNumber.text = (order + 1).ToString();

            ItemQuantity.text = quantity.ToString();

            SetSelectObjectActive(true);
        }

        /// <summary>
        /// Like UpgradeSetOrderAndQuantity, but logs an error when the position has no map entry.
        /// </summary>
        public void SetOrderAndQuantityUpgradeList(int order, int quantity)
        {
            if (!ItemDataUtility.ItemPosToOrderAndQuantityData.ContainsKey(_curCellData.ItemContainerPos))
            {
                CommonLogger.Error("[BackPackItemBehaviorNew.SetOrderAndQuantity] Label is null");
                return;
            }

            SetOrderAndQuantity(ItemDataUtility.ItemPosToOrderAndQuantityData[_curCellData.ItemContainerPos].Order, ItemDataUtility.ItemPosToOrderAndQuantityData[_curCellData.ItemContainerPos].Quantity);
        }

        public void OnCellClicked()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnInfiniteBehaviorClicked(ItemDataIndex, _curCellData.ItemContainerPos, _curCellData.ItemID);
        }

        /// <summary>
        /// False before any Init; otherwise compares the stored container position.
        /// </summary>
        public bool IsDisplayedItem(int checkContainerPos)
        {
            if (_curCellData == null)
            {
                return false;
            }

            return _curCellData.ItemContainerPos == checkContainerPos;
        }
    }
}
