/*
 * List cell for an infinite scrolling list. Init binds an item and fills in its name, icon sprite,
 * worn marker, career icon and stars, clears the description and asks UIAtlasLoader to load the
 * icon's atlas. GetIconCallback assigns a downloaded atlas to the icon and records it in a static
 * cache keyed by atlas name and shared by all cells. Update is overridden with an empty body.
 */
using UnityEngine;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Common;

namespace OBDATEC
{
public class SingalCell : InfiniteItemBehavior
{
    public UILabel ItemName;			// 名字

    public UILabel ItemDescription; 	// 描述

    public UISprite ItemIcon;          // 图标

    public UISprite TypeIcon;          // 类型图标

    public UISprite[] ItemStars;			// 星星

    public GameObject NewIcon;			// new图标

    public GameObject AvailableIcon;	// available图标

    public GameObject ItemEquipObject;	// 穿戴标志

    public GameObject ItemSelectObject;	// 选择的框和角标

    public UILabel OrderNumber;			// 序列号

    public UILabel ItemQuantity;		// 数量

    /// <summary>
    /// Static, so one cache serves every cell; the first atlas stored under a name is kept, and
    /// nothing shown here removes entries.
    /// </summary>
    private static Dictionary<string, UIAtlas> _atlasNameToInstanceDict = new Dictionary<string, UIAtlas>();
    private string _curAtlasName;  // 当前图片表名
    private const string _filePath = "ResourcesAB/Atlas/";
    private Protocol.ItemBase _item;
    private Protocol.Equip _equip;

    public void Init(Protocol.ItemBase item)
    {

        this._item = item;
        this._equip = _item as Protocol.Equip;
        // Computed before the load starts so GetIconCallback can key the cache by this cell's
        // atlas name.
        _curAtlasName = ItemDataUtility.GetAtlasName(((int)this._item.SrcType), this._item.ItemID);
        // 名字
        this.ItemName.text = ItemDataUtility.GetItemName(this._item.ItemID);

        // 图标 
		this.ItemIcon.spriteName = ItemDataUtility.GetIconSpriteName(this._item.ItemID);
		this.ItemDescription.text = string.Empty;

       // 装备 
       this.ItemEquipObject.SetActive(_equip != null && _equip.IsEquiping());

        this.TypeIcon.spriteName = ItemDataUtility.GetCareerIcon(this.GetCareerType(_item.ItemID));
        UIAtlasLoader.LoadAtlas(_item.ItemID, ItemIcon, this);

		// 星星 
		ItemDataUtility.SetStar(ItemStars, ItemDataUtility.GetItemQuality(this._item.SrcType, this._item.ItemID));
    }

    private int GetCareerType(int itemID)
    {
        return BaseData<int, EquipData>.Data.ContainsKey(itemID) ? BaseData<int, EquipData>.Data[itemID].CareerLimit : 0;
    }
    /// <summary>
    /// A null download is logged and ignored, leaving the icon's current atlas in place and the
    /// cache unchanged.
    /// </summary>
    private void GetIconCallback(object downloadedObj, List<object> paraObj)
    {
        if (downloadedObj == null)
        {
            Zenlebex.Framework.Logging.CommonLogger.Error("[BackPackItemBehaviorNew.GetIconCallback] downloadedObj is null");
            return;
        }
        ItemIcon.atlas = (downloadedObj as GameObject).GetComponent<UIAtlas>();

        if (!_atlasNameToInstanceDict.ContainsKey(_curAtlasName))
        {
            _atlasNameToInstanceDict.Add(_curAtlasName, ItemIcon.atlas);
        }
    }
    /// <summary>
    /// Because this override does not call base.Update, whatever the base class does each frame
    /// does not run for this cell.
    /// </summary>
    public override void Update()
    {
    }
}
}
