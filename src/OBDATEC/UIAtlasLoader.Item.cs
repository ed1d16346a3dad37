using UnityEngine;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    public partial class UIAtlasLoader
    {
        /// <summary>
        /// Loads the atlas the item's icon is in (by its type, as ItemDataUtility names it) and puts
        /// it and the item's icon on the sprite.
        /// </summary>
        public static void LoadAtlas(int itemID, UISprite sprite, MonoBehaviour caller)
        {
            int itemType = (int)ItemDataUtility.GetItemType(itemID);
            if (itemType == (int)OBDATEC.Protocol.ItemType.Avatar && !ItemDataUtility.HasAvatarAtlas(itemID))
            {
                CommonLogger.Error("[UIAtlasLoader.LoadAtlas] No atlas for item " + itemID);
                return;
            }
            if (sprite != null)
            {
                sprite.spriteName = ItemDataUtility.GetIconSpriteName(itemID);
            }
            LoadAtlas(ItemDataUtility.GetAtlasName(itemType, itemID), sprite, caller);
        }
    }
}
