/*
 * Fills the avatar info panel from an AvatarEquip, reflecting whether it is sub-equipped. TurnOn
 * validates the item and caches it together with the current player's info and the avatar data for
 * the player's gender. It then writes the name, icon, type icon, description, position, stars,
 * binding label and gender markers. SetEquipLabelText sets the bottom button label from the item's
 * sub-equip state.
 */
using Zenlebex.Framework.Logging;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    /// <summary>
    /// 時裝滑出UI行為方法
    /// </summary>
    public class SubAvatarItemInfo : AvatarItemInfoNew
    {
        #region Variable
        [SerializeField]
        private UILabel                     _bottomButtonLabel;

        private AvatarEquip                 _curEquip;
        private PlayerInfo                  _curPlayerInfo;
        private AvatarData                  _curAvatarData;

        private bool                        _curSubOperation;
        #endregion

        public void TurnOn()
        {
            
        }

        public override void TurnOn(ItemBase item)
        {
            // Non-avatar items and IDs missing from AvatarGroupData are rejected before any field
            // changes, so a bad call leaves the previous item in place.
            if(!(item is AvatarEquip))
            {
                CommonLogger.Error("[AvatarItemInfoNew.TurnOn] Invalid Item");
                return;
            }

            if(!BaseData<int, AvatarGroupData>.Data.ContainsKey(item.ItemID))
            {
                CommonLogger.Error("[AvatarItemInfoNew.TurnOn] avatarData not have this item");
                return;
            }
            
            _selectItemInfo     = item;
            _curEquip           = item as AvatarEquip;
            _curPlayerInfo      = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            _curSubOperation    = _curEquip.IsEquiping();
            // Avatar data is chosen by the current player's gender, while itemGender below is the
            // item's own gender, used for the markers.
            _curAvatarData      = AvatarGroupData.GetAvatarDataByGender(item.ItemID, (int)_curPlayerInfo.PlayerGender);

            int itemGender  = AvatarGroupData.GetAvatarGender(item.ItemID);
            int itemType    = AvatarGroupData.GetAvatarPosType(item.ItemID);

            //2015-03-18, 身上有無使用時裝分左右裝備
            UIUtility.ObjectSetActive(EquippingLabel, _curEquip.IsEquiping());

            //顯示副時裝圖案
            UIUtility.ObjectSetActive(SubAvatarEquipLabel, ItemDataUtility.IsSubEquipping(item));

            ItemName.text           = ItemDataUtility.GetItemName(item.ItemID);
            ItemIcon.spriteName     = ItemDataUtility.GetIconSpriteName(item.ItemID);
            UIAtlasLoader.LoadAtlas(item.ItemID, ItemIcon, this);
            // The filter type is All when opened from the bag and Avatar otherwise.
            TypeIcon.spriteName     = ItemDataUtility.GetTypeIconSpriteName(_currentFilterUIType, item.SrcType, (_currentFilterUIType == FilterUIType.BegPage) ? ItemFilterType.All : ItemFilterType.Avatar, item.ItemID);
            ItemDescription.text    = ItemDataUtility.GetSubAvatarDescription(item.ItemID, ", ");
            PosType.text            = Localization.Get(ItemDataUtility.GetAvatarItemEquipPosLocalizeID(itemType));
            ItemDataUtility.SetStar(ItemStars, ItemDataUtility.GetItemQuality(item.SrcType, item.ItemID));
            ItemDataUtility.SetBindSetting(item, ItemTransacation);

            // All gender markers are hidden first, so none linger from the previous item before
            // SetGenderInfo sets them for itemGender.
            for(int i = 0; i < GenderType.Length; i++)
            {
                GenderType[i].gameObject.SetActive(false);
            }

            ItemDataUtility.SetGenderInfo(itemGender, GenderType);

            // The button label follows the sub-equip state, unlike EquippingLabel above, which
            // follows IsEquiping.
            SetEquipLabelText(ItemDataUtility.IsSubEquipping(item));
        }

        public void OnClickEquipSubAvatar()
        {

        }

        /// <summary>
        /// Uses the same localization keys, "142" and "141", as the stackable panel's shortcut set
        /// button.
        /// </summary>
        public void SetEquipLabelText(bool isEquip)
        {
            //已裝備, 按下時為脫下
            if(isEquip)
            {
                UIUtility.SetLabelText(_bottomButtonLabel, Localization.Get("142"));
            }
            else
            {
                UIUtility.SetLabelText(_bottomButtonLabel, Localization.Get("141"));
            }
        }
    }
}
