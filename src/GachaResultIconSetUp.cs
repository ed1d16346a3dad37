/*
 * Fills one result icon: Init finds the Item_Sprite, Item_Label and Quantity_Label children, loads
 * the item's atlas, then sets the sprite and name from item data and writes the quantity label as
 * 1.
 */
using UnityEngine;

public class GachaResultIconSetUp : MonoBehaviour
{
    private int _itemID;
    private UISprite _sprite;
    private UILabel _itemName;
    private UILabel _itemNum;

    public void Init(int itemID)
    {
        _itemID = itemID;
		_sprite = transform.FindChild("Item_Sprite").GetComponent<UISprite>();
		_itemName = transform.FindChild("Item_Label").GetComponent<UILabel>();
		_itemNum = transform.FindChild("Quantity_Label").GetComponent<UILabel>();

        OBDATEC.UIAtlasLoader.LoadAtlas(_itemID, _sprite, this);
		_sprite.spriteName = OBDATEC.ItemDataUtility.GetIconSpriteName(_itemID);
        _itemName.text = OBDATEC.ItemDataUtility.GetItemName(_itemID);
        _itemNum.text = "1";
    }
}
