/*
 * Shows gacha rewards in a fixed set of icon slots and handles clicks on them. Init stores the ids
 * and the GachaAnimationScript on the parent, then activates slot i for item i and fills it
 * through GachaResultIconSetUp. Clicking a slot moves the glow to it and opens item info for that
 * slot's id. The decision button destroys the gacha animation and runs the tutorial callback.
 */
using UnityEngine;
using System;
using OBDATEC;
using OBDATEC.Common;

public class GachaUIRewardScript : MonoBehaviour 
{
	#region Enum
	public enum ItemInfoLabelType
	{
        Item,
        Accessory,
        Avatar,
        Count
	}
	#endregion

	#region Const
	private const int _itemCount = 1;
	#endregion

	#region Public Fields
	public GameObject[] GachaItemList;
	#endregion

	#region Private Fields/Properties
	private long[] _itemList;
	private int _totalBuyCount;
	private GameObject _itemIsGlow;
	private GachaAnimationScript _gachaAnimationScript;
	#endregion

    /// <summary>
    /// The animation script is looked up first, so the decision button closes the window even for
    /// an empty list, which returns before any icon is set up.
    /// </summary>
    public void Init(long[] itemList)
    {
		_itemList = itemList;
		_totalBuyCount = _itemList.Length ;
		_gachaAnimationScript = transform.parent.gameObject.GetComponent<GachaAnimationScript>();
		if(_totalBuyCount == 0)
		{
			return;
		}

        ItemIconSetUp();

    }

    public void OnDecisionButtonClick()
    {
		_gachaAnimationScript.SelfDestory();
        // After the call the callback is replaced with an empty delegate, so later clicks pass
        // this check but do nothing.
        if (BasePlayerInfoMediator<MainUIMediator>.Instance.OnTutorialGachaEnd != null)
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnTutorialGachaEnd();
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnTutorialGachaEnd = delegate { };
        }
    }

	public void OnItemClick()
	{
        // Only one slot glows at a time: the previous glow is hidden before the clicked button's
        // Item_glow is shown.
        if (_itemIsGlow)
        {
            _itemIsGlow.SetActive(false);
        }
        GameObject tempGameObject = UIButton.current.gameObject;
        _itemIsGlow = tempGameObject.transform.FindChild("Item_glow").gameObject;
        _itemIsGlow.SetActive(true);
        LoadItemInfo((int)GetIconItemID(tempGameObject));

	}

	private void LoadItemInfo(int itemID)
	{
		// GetIconItemID returns 0 when the clicked object is not a result slot, and then no info
		// window opens.
		if (itemID != 0)
		{
			OBDATEC.ItemDataUtility.TurnOnItemInfoUIAysnc( itemID, 1, "285", this);
		}
		
    }

    private long GetIconItemID(GameObject iconTransform)
    {
        // Matches by object reference, so slot i stands for item i.
        for( int i = 0 ; i < _totalBuyCount ; ++i )
        {
            if( iconTransform == GachaItemList[i] )
            {
                return _itemList[i];
            }
        }
        return 0;
    }

    private void ItemIconSetUp()
    {
        // GachaItemList must have at least as many slots as there are items.
        for (int i = 0; i < _totalBuyCount; i++)
		{
			GachaItemList[i].SetActive(true);
			SetResultIcon(GachaItemList[i], (int)_itemList[i]);
		}
	}

	private void SetResultIcon(GameObject iconObj, int itemID)
    {
		if (BaseData<string, Icontable>.Data.ContainsKey(itemID.ToString())) 
        {
            GachaResultIconSetUp gachaResultIconSetUp = iconObj.GetComponent<GachaResultIconSetUp>();
            if (!gachaResultIconSetUp)
            {
                gachaResultIconSetUp = iconObj.gameObject.AddComponent<GachaResultIconSetUp>();
            }
			Transform light = iconObj.transform.Find("Light_Sprite");
			if(light != null)
			{
				// Light_Sprite is shown only for items whose quality is above 3.
				if ( ItemDataUtility.GetItemQuality(ItemDataUtility.GetItemType (itemID), itemID) > 3 )
				{
					OBDATEC.UIUtility.ObjectSetActive(light.gameObject, true, null);
				}
				else
				{
					OBDATEC.UIUtility.ObjectSetActive(light.gameObject, false, null);
				}
			}
			gachaResultIconSetUp.Init(itemID);
        }
        else
        {
			Debug.Log("[GachaUIRewardScript.SetResultIcon] itemID : " + itemID + " is not in Icontable.");
        }
    }
}
