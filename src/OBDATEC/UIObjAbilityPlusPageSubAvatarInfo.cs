/*
 * Runs a popup panel that lists the ability text and icon of the avatar at one position and of
 * each of its sub-avatars. TurnOn activates the panel, routes the close button and the background
 * listener to TurnOff, fills the avatar row and the sub-avatar rows, then plays the opening
 * tweens. TurnOff plays the tweens backwards and deactivates the panel once they finish. Icons
 * here come from the item itself, while the text comes from the item's enchant, formatted for its
 * level.
 */
namespace OBDATEC
{
    using OBDATEC.ClientPlugin;
    using OBDATEC.Common;
    using OBDATEC.Protocol;
    using System.Collections.Generic;
    using UnityEngine;

    public class UIObjAbilityPlusPageSubAvatarInfo : MonoBehaviour
    {
        public PlayTweenController TweenController;
        public UIPanel Panel;
        public UIEventListener Listener; // Black

        public UILabel AvatarAbilityText; //avatar描述
        public UISprite AvatarAbilityIcon; //avatar圖示

        public UIButton ButtonClose;

        public GameObject[] SubAvatarSet;
        public UILabel[] SubAvatarTexts;
        public UISprite[] SubAvatarLocks;
        public UISprite[] SubAvatarIcons;

        public void TurnOn(int type, Dictionary<string, SubAvatarUtility.SubAvatarData> mapSub)
        {
            PlayerInfo playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;

            Panel.gameObject.SetActive(true);

            // Cleared first so reopening the panel does not add a second close handler.
            ButtonClose.onClick.Clear();
            ButtonClose.onClick.Add(new EventDelegate(TurnOff));

            Listener.onClick = OnBlackClicked;

            SetAvatarAbility(type, playerInfo);

            SetSubAvatarAbility(mapSub, playerInfo);

            TweenController.PlayTweeners(true);
        }

        public void TurnOff()
        {
            System.Action turnOffFinishedAction = () => { Panel.gameObject.SetActive(false); };
            TweenController.SetOnFinishedEvent(turnOffFinishedAction);

            TweenController.PlayTweeners(false);
        }

        void OnBlackClicked(GameObject go)
        {
            TurnOff();
        }

        /// <summary>
        /// Each missing step leaves the row in the empty state: no item at the position (-1), no
        /// avatar data for the player's gender, or no enchant group.
        /// </summary>
        void SetAvatarAbility(int type, PlayerInfo info)
        {
            int itemID = (BasePlayerInfoMediator<AvatarMediator>.Instance).GetCurrentItemID(type);

            if (itemID == -1)
            {
                SetEmptyState(AvatarAbilityIcon, AvatarAbilityText);
                return;
            }

            AvatarData avatarData = AvatarGroupData.GetAvatarDataByGender(itemID, (int)info.PlayerGender);
            if (avatarData == null)
            {
                SetEmptyState(AvatarAbilityIcon, AvatarAbilityText);
                return;
            }

            if (!EnchantData.GroupData.ContainsKey(avatarData.EnchantID))
            {
                SetEmptyState(AvatarAbilityIcon, AvatarAbilityText);
                return;
            }

            List<EnchantData> enchantList = EnchantData.GroupData[avatarData.EnchantID];
            EnchantData enchant = enchantList[0];
            AvatarAbilityText.text = GetEnchantDesc(enchant, avatarData);
            AvatarAbilityIcon.spriteName = ItemDataUtility.GetIconSpriteName(itemID);
            UIAtlasLoader.LoadAtlas(itemID, AvatarAbilityIcon, this);
        }

        /// <summary>
        /// Rows follow the dictionary's value order; index starts at -1 and is raised first, so the
        /// first entry uses row 0.
        /// </summary>
        void SetSubAvatarAbility(Dictionary<string, SubAvatarUtility.SubAvatarData> mapSub, PlayerInfo info)
        {
            List<int> levelDataList = SubAvatarUtility.GetSubAvatarLevelData();
            int index = -1;
            foreach (var item in mapSub.Values)
            {
                index++;

                UILabel text = SubAvatarTexts[index];
                UISprite icon = SubAvatarIcons[index];
                SubAvatarSet[index].SetActive(true);

                // A locked entry (-2) shows the lock and, after "Lv.", the level stored at the
                // same position in the sub-avatar level list, followed by a localized string.
                if (item.ItemPos == -2)
                {
                    SetEmptyState(icon, text);
                    SubAvatarLocks[index].gameObject.SetActive(true);
                    text.text = "Lv." + levelDataList[index] + " " + Localization.Get("1071");
                    continue;
                }

                // -1 shows the empty state without a lock.
                if (item.ItemPos == -1)
                {
                    SetEmptyState(icon, text);
                    SubAvatarLocks[index].gameObject.SetActive(false);
                    continue;
                }

                ItemBase subItem = (BasePlayerInfoMediator<ContainerMediator>.Instance).GetItem("BackPack", item.ItemPos);

                AvatarData avatarData = AvatarGroupData.GetAvatarDataByGender(subItem.ItemID, 1);

                if (avatarData == null)
                    avatarData = AvatarGroupData.GetAvatarDataByGender(subItem.ItemID, 0);

                // A skipped row keeps its earlier text and icon.
                if (!EnchantData.GroupData.ContainsKey(avatarData.EnchantID))
                {
                    Debug.LogError("[UIObjAbilityPlusPageSubAvatarInfo.SetSubAvatarAbility] EnchantData not contain key [" + avatarData.EnchantID + "]");
                    continue;
                }

                List<EnchantData> enchantList = EnchantData.GroupData[avatarData.EnchantID];
                EnchantData enchant = enchantList[0];
                text.text = GetEnchantDesc(enchant, avatarData);
                icon.spriteName = ItemDataUtility.GetIconSpriteName(subItem.ItemID);
                UIAtlasLoader.LoadAtlas(subItem.ItemID, icon, this);
            }

            // Hides rows past the last entry; an empty mapSub hides them all.
            for (int i = index + 1; i < SubAvatarIcons.Length; i++)
            {
                SubAvatarSet[i].SetActive(false);
            }
        }

        /// <summary>
        /// EnchantLV is 1-based, so level 1 reads EnchantVal[0]. When the localized text contains
        /// an ASCII or full-width percent sign, the value is divided by 100 before formatting:
        /// level 2 with EnchantVal[1] = 250 gives 2.5, otherwise 250 is passed as is.
        /// </summary>
        string GetEnchantDesc(EnchantData enchant, AvatarData avatarData)
        {
            int enchantIndex = avatarData.EnchantLV - 1;
            string desc = Localization.Get(enchant.Desc);
            string enchantDesc = desc.Contains("%") || desc.Contains("％") ? string.Format(desc, enchant.EnchantVal[enchantIndex] / 100f) : string.Format(desc, enchant.EnchantVal[enchantIndex]);
            return enchantDesc;
        }

        /// <summary>
        /// Dashes replace the text, and the icon becomes the empty-slot sprite from the avatar
        /// atlas.
        /// </summary>
        void SetEmptyState(UISprite icon, UILabel desc)
        {
            desc.text = "-----------------------";
            icon.spriteName = "Item_Sub";
            UIAtlasLoader.LoadAtlas("UItexture_Avatar_0", icon, this);
        }
    }
}
