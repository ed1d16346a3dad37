using UnityEngine;

namespace OBDATEC
{
    public partial class UIAtlasLoader
    {
        /// <summary>
        /// Loads the atlas that holds the item's icon (by its item type, as
        /// ItemDataUtility.GetAtlasName names it) and then puts it on the sprite.
        /// </summary>
        public static void LoadAtlas(int itemID, UISprite sprite, MonoBehaviour caller)
        {
            LoadAtlas(ItemDataUtility.GetAtlasName((int)ItemDataUtility.GetItemType(itemID), itemID), sprite, caller);
        }
    }
}
