/*
 * Fills a result card for one item id by finding child sprites and labels by object name, inactive
 * ones included. ItemSprite gets the icon table's IconID, StarSprite gets a star sprite chosen by
 * the item's quality, and ItemName gets the localized text under key "N" plus the id. The public
 * fields are overwritten by whatever matches are found.
 */
using UnityEngine;

public class GachaResultScript : MonoBehaviour {

    public UISprite ItemSprite;
    public UISprite StarSprite;
    public UILabel ItemName;

    public void Init(int itemid)
    {
        UISprite[] uiSprites = GetComponentsInChildren<UISprite>(true);
        for (int i = 0; i < uiSprites.Length; i++)
        {
            if (uiSprites[i].name == "ItemSprite")
            {
                ItemSprite = uiSprites[i];
				if (OBDATEC.Common.BaseData<string, OBDATEC.Common.Icontable>.Data.ContainsKey( itemid.ToString()))
                {
					ItemSprite.spriteName = OBDATEC.Common.BaseData<string, OBDATEC.Common.Icontable>.Data[itemid.ToString()].IconID;                    
                }
                else
                {
                    Debug.LogWarning("IconTable Can't find " + itemid);
                }
            }
            if (uiSprites[i].name == "StarSprite")
            {
                StarSprite = uiSprites[i];
				// Quality comes from the first table that holds the id, checked in this order:
				// equipment, usable item, unusable item, avatar group. An id in none of them gets
				// quality 1.
				if (OBDATEC.Common.BaseData<int, OBDATEC.Common.EquipData>.Data.ContainsKey(itemid))
                {
					SetStars(OBDATEC.Common.BaseData<int, OBDATEC.Common.EquipData>.Data[itemid].Quality);
                }
				else if (OBDATEC.Common.BaseData<int, OBDATEC.Common.UsableItemData>.Data.ContainsKey(itemid))
				{
					SetStars(OBDATEC.Common.BaseData<int, OBDATEC.Common.UsableItemData>.Data[itemid].Quality);
				}
				else if (OBDATEC.Common.BaseData<int, OBDATEC.Common.UnUsableItemData>.Data.ContainsKey(itemid))
				{
					SetStars(OBDATEC.Common.BaseData<int, OBDATEC.Common.UnUsableItemData>.Data[itemid].Quality);
				}
				else if (OBDATEC.Common.BaseData<int, OBDATEC.Common.AvatarGroupData>.Data.ContainsKey(itemid))
				{
					SetStars(OBDATEC.Common.BaseData<int, OBDATEC.Common.AvatarGroupData>.Data[itemid].Quality);
				}
                else
                {
                    SetStars(1);
                }
            }
        }

        UILabel[] uiLabels = GetComponentsInChildren<UILabel>(true);
        for (int i = 0; i < uiLabels.Length; i++)
        {
            if (uiLabels[i].name == "ItemName")
            {
                ItemName = uiLabels[i];
                ItemName.text = Localization.Get("N" + itemid);
            }
        }
    }

    private void SetStars(int quality)
    {
        // Quality 3 gives the sprite shopUI_star_03.
        StarSprite.spriteName = "shopUI_star_0" + quality;
    }
}
