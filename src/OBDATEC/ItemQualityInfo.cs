/*
 * Shows a row of star sprites for an item's quality. Both Init overloads work out a quality
 * number, from an item object or from a bare ID, and hand it to SetStars, which shows that many
 * stars from the start of Stars.
 */
using UnityEngine;

namespace OBDATEC
{
    public class ItemQualityInfo : MonoBehaviour
    {
        public UISprite[] Stars;

        public void Init(Protocol.ItemBase item)
        {
            // Only equipment gets stars here; any other item type shows none.
            if (item.SrcType == Protocol.ItemType.Equip)
            {
                Protocol.Equip _equip = (Protocol.Equip)item;
                Common.EquipData _equipData = Common.BaseData<int, Common.EquipData>.Data[_equip.ItemID];
                SetStars(_equipData.Quality);
            }
            else
            {
                SetStars(0);
            }
        }

        public void Init(int itemID)
        {
            // Tables are checked in order equipment, usable, unusable, avatar group; the first one
            // holding the ID wins, and an unknown ID shows no stars.
            if (Common.BaseData<int, Common.EquipData>.Data.ContainsKey(itemID))
            {
                SetStars(Common.BaseData<int, Common.EquipData>.Data[itemID].Quality);
            }
            else if (Common.BaseData<int, Common.UsableItemData>.Data.ContainsKey(itemID))
            {
                SetStars(Common.BaseData<int, Common.UsableItemData>.Data[itemID].Quality);
            }
            else if (Common.BaseData<int, Common.UnUsableItemData>.Data.ContainsKey(itemID))
            {
                SetStars(Common.BaseData<int, Common.UnUsableItemData>.Data[itemID].Quality);
            }
            else if (Common.BaseData<int, Common.AvatarGroupData>.Data.ContainsKey(itemID))
            {
                SetStars(Common.BaseData<int, Common.AvatarGroupData>.Data[itemID].Quality);
            }
            else
            {
                SetStars(0);
            }
        }


        void Start()
        {
        }

        /// <summary>
        /// With 5 stars and quality 3, indices 0 to 2 are shown and 3 to 4 hidden; a quality of 0
        /// or less hides all and one above Stars.Length shows all.
        /// </summary>
        void SetStars(int quality)
        {
            for (int _index = 0; _index < Stars.Length; _index++)
            {
                if (_index < quality)
                {
                    Stars[_index].gameObject.SetActive(true);
                }
                else
                {
                    Stars[_index].gameObject.SetActive(false);
                }
            }

        }
    }
}
