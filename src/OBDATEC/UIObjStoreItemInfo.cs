/*
 * Store item detail panel. ShowItemInfo stores the id, reads the name from the "N" plus id
 * localization key, the owned amount from ContainerMediator counted across all filter types, and
 * the icon sprite name from UsableItemData.
 */
using System.Collections.Generic;
using Zenlebex.Framework.Logging;
using UnityEngine;
using OBDATEC.Common;


namespace OBDATEC
{
    public class UIObjStoreItemInfo : UIObject
    {
        // Icon And Name And Quality
        [SerializeField]private UISprite _itemIcon;
        [SerializeField]private UILabel _itemName;
        [SerializeField]private List<UISprite> _qualityStars;
        [SerializeField]private UILabel _ownAmount;
        // Type
        [SerializeField]private UILabel  _typeTitle;
        [SerializeField]private UISprite _typeIcon;
        [SerializeField]private UILabel  _tradableLabel;
        // ShortCut
        [SerializeField]private UILabel  _shortCutTitle;
        [SerializeField]private UILabel  _shortCutLabel;
        // Info
        [SerializeField]private UILabel  _infoTitle;
        [SerializeField]private UILabel  _infoContent;
        // Button
        [SerializeField]private UIButton _confirmButton;
        [SerializeField]private UIButton _rejectButton;
        [SerializeField]private UIButton _closeButton;

        
        private int _itemID;
        
        public bool ShowItemInfo(int itemID)
        {
            // The stored id is kept for the panel's later use; the lookups below index
            // UsableItemData directly, so the id needs an entry there.
            _itemID = itemID;
            // Show name
            _itemName.text = Localization.Get("N" + _itemID.ToString());
            // Show owned amount
            _ownAmount.text = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(_itemID, ItemFilterType.All).ToString();
            // Show Icon
            _itemIcon.spriteName = BaseData<int, UsableItemData>.Data[_itemID].Icon.ToString();
            // Every path that completes returns true.
            return true;
        }
    }
}
