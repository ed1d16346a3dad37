/*
 * One row of the sell popup, showing an item's icon, name and count. The count label is hidden
 * when the count is 1. The icon's atlas is loaded through UIAtlasLoader after the sprite name is
 * set.
 */
using UnityEngine;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class UISellItemSimpleCell : MonoBehaviour
    {
        [SerializeField]
        private UISprite _icon;

        [SerializeField]
        private UILabel _itemName;

        [SerializeField]
        private UILabel _itemCount;

        private string _atlasName = string.Empty;

        public void SetCell(ItemBase item, int count)
        {
            _atlasName = ItemDataUtility.GetAtlasName((int)item.SrcType, item.ItemID);
            _icon.spriteName = ItemDataUtility.GetIconSpriteName(item.ItemID);
            _itemName.text = ItemDataUtility.GetItemName(item.ItemID);
            _itemCount.text = count.ToString();
            // For example, a count of 1 hides the label, while a count of 3 shows "3".
            _itemCount.gameObject.SetActive(count != 1);

            UIAtlasLoader.LoadAtlas(item.ItemID, _icon, this);
        }
    }
}
