/*
 * List cell that accepts an ItemBase or, for any other data, an EquipData. The item path
 * initializes every displayer, the name and an icon with a fallback sprite; the equip path goes
 * through ShowCreateList. Both paths then set the star sprite from the quality. Selection runs
 * through MainUIMediator.OnCellSelectionChanged, so clicking a cell clears the toggle of the cell
 * clicked before it.
 */
using UnityEngine;
using System.Collections;
using OBDATEC.Protocol;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    public class BackpackItemBehavior : InfiniteItemBehavior
    {
        public UISprite Stars;
        public UISprite ItemIcon;

        public UILabel NameLabel;

        public GameObject CreatePossible;
        public GameObject Toggle;
        public GameObject InTransationListIcon;
        public string StarSpriteName = "iconUI_star_0";
        public BaseItemCell[] Displayers;

        public GameObject ObjectItem;
        public UILabel ObjectItemStackName;
        public UILabel ObjectItemStackCount;

        private ItemBase _curItemInfo;
        private object _data;

        private bool _isDataItem;
        private bool _isSelected;

        /// <summary>
        /// Setting it also shows or hides the Toggle object when one is assigned.
        /// </summary>
        public bool Selected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                if (Toggle != null)
                {
                    Toggle.SetActive(_isSelected);
                }
            }
        }

        private PlayerInfo CurPlayerInfo
        {
            get { return MainPlayerInfoComponent.Current.Info as PlayerInfo; }
        }

        public override void Init(object data)
        {
            int quality = 1;

            if (data is ItemBase)
            {
                _isDataItem = true;
                _curItemInfo = (ItemBase)data;

                for (int i = 0; i < Displayers.Length; i++)
                {
                    Displayers[i].Init(_curItemInfo);
                }

                if (NameLabel != null)
                {
                    NameLabel.text = Localization.Get("N" + _curItemInfo.ItemID);
                }

                ItemIcon.spriteName = BaseData<string, Icontable>.Data.ContainsKey(_curItemInfo.ItemID.ToString()) ?
                    BaseData<string, Icontable>.Data[_curItemInfo.ItemID.ToString()].IconID :
                    "shopUI_object_icon01";

                quality = ItemDataUtility.GetItemQuality(_curItemInfo.SrcType, _curItemInfo.ItemID);
            }
            else
            {
                _isDataItem = false;
                _data = data;
                // Non-ItemBase data goes through an explicit cast, so anything but an EquipData
                // throws here, and null data fails at equip.ID.
                EquipData equip = (EquipData)_data;

                ShowCreateList(equip);

                quality = ItemDataUtility.GetItemQuality(ItemType.Equip, equip.ID);
            }
            
            SetStar(quality);
            // Every Init clears the selection display.
            Selected = false;
        }

        public void CellClicked()
        {
            if (_isDataItem)
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemBtnSelected(_curItemInfo);
            }
            else
            {

                BasePlayerInfoMediator<MainUIMediator>.Instance.OnObjectBtnSelected(_data);
            }

            // The event fires before this cell subscribes, so the previously clicked cell
            // deselects itself while this one is not yet a handler. In the reverse order the cell
            // would clear its own selection at once.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnCellSelectionChanged();
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnCellSelectionChanged += OnSelectionChanged;
            
            Selected = true;
        }

        /// <summary>
        /// Unsubscribes itself, so each selection reacts to only one later change.
        /// </summary>
        protected void OnSelectionChanged()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnCellSelectionChanged -= OnSelectionChanged;

            Selected = false;
        }
        
        /// <summary>
        /// Only qualities 1 to 5 change the sprite. With the default StarSpriteName, quality 3
        /// gives "iconUI_star_03"; 0 or 6 leave the sprite as it was.
        /// </summary>
        protected void SetStar(int i)
        {
            if (Stars != null && i > 0 && i < 6)
            {
                Stars.spriteName = StarSpriteName + i.ToString();
                Stars.MakePixelPerfect();
            }
        }

        private void ShowCreateList(EquipData equip)
        {
        }

        /// <summary>
        /// Shows the "NEWicon" child once per equip ID. It acts only when the level limit equals
        /// the current level and no PlayerPrefs key for that ID exists, then writes the key so
        /// later calls skip it.
        /// </summary>
        private void SetNewIconActive(int levelLimit, int currentLevel, int equipID)
        {
          if (levelLimit == currentLevel && !PlayerPrefs.HasKey(equipID.ToString()))
          {
              PlayerPrefs.SetInt(equipID.ToString(), 1);
              gameObject.transform.FindChild ("NEWicon").gameObject.SetActive(true);
          }
        }

        /// <summary>
        /// True when the backpack holds at least the required amount of every material; an empty
        /// list gives true, and the first shortfall returns false.
        /// </summary>
        private bool CheckMaterialsAreCollected(ManufactureData manufactureData)
        {
            for (int i = 0; i < manufactureData.MaterialList.Count; i++)
            {
                int getItemData = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(manufactureData.MaterialList[i].ItemID, ItemFilterType.Material);

                if (getItemData < manufactureData.MaterialList[i].ItemNum)
                {
                    return false;
                }
            }
            return true;
        }

        private void SetCreatePossibleBoxActive(bool value)
        {
            this.CreatePossible.gameObject.SetActive(value);
        }

        /// <summary>
        /// Adds one per decoration-list entry whose ItemID matches the equip ID. The count is shown
        /// only when both stack widgets are assigned.
        /// </summary>
        private void SetItemNumber(EquipData equip)
        {
            BackpackContainer backpack = BasePlayerInfoMediator<ContainerMediator>.Instance.GetContainer<BackpackContainer>("BackPack");
            ArrayList decorationList = backpack.GetItemList(ItemFilterType.Decoration);

            int itemNum = 0;
            for (int i = 0; i < decorationList.Count; i++)
            {
                ItemBase itemBase = (ItemBase)decorationList[i];

                if (itemBase.ItemID == equip.ID)
                {
                    itemNum++;
                }
            }

            if (ObjectItem != null && ObjectItemStackCount != null)
            {
                ObjectItemStackCount.text = itemNum.ToString();
                ObjectItem.SetActive(true);
            }
        }
    }
}
