/*
 * Cell that takes an item ID and shows its quality as active stars and its "N"-prefixed localized
 * name. Quality comes from the first table holding the ID, searched in the order EquipData,
 * UsableItemData, UnUsableItemData, AvatarGroupData, and is 0 when none has it. Null data leaves
 * the cell unchanged.
 */
using UnityEngine;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    public class InfiniteItemStarBehavior : InfiniteItemBehavior
    {
        public ItemQualityInfo ItemStars;
        public UILabel ItemName;

        private UISprite[] _stars;
        private int _itemID;

        public override void Init(object data)
        {
            if (data != null)
            {
                // The data must be a boxed int; the unboxing cast throws for any other type.
                _itemID = (int)data;

                if (BaseData<int, EquipData>.Data.ContainsKey(_itemID))
                {
                    SetStars(BaseData<int, EquipData>.Data[_itemID].Quality);
                }
                else if (BaseData<int, UsableItemData>.Data.ContainsKey(_itemID))
                {
                    SetStars(BaseData<int, UsableItemData>.Data[_itemID].Quality);
                }
                else if (BaseData<int, UnUsableItemData>.Data.ContainsKey(_itemID))
                {
                    SetStars(BaseData<int, UnUsableItemData>.Data[_itemID].Quality);
                }
                else if (BaseData<int, AvatarGroupData>.Data.ContainsKey(_itemID))
                {
                    SetStars(BaseData<int, AvatarGroupData>.Data[_itemID].Quality);
                }
                else
                {
                    SetStars(0);
                }

                if (ItemName != null)
                {
                    ItemName.text = Localization.Get("N" + _itemID);
                }
            }
        }

        /// <summary>
        /// Activates the first quality stars and hides the rest. With five stars, quality 3 shows
        /// three, 0 hides all, and 7 shows all five. Nothing happens without ItemStars.
        /// </summary>
        private void SetStars(int quality)
        {
            if (ItemStars != null)
            {
                _stars = ItemStars.Stars;

                for (int i = 0; i < _stars.Length; i++)
                {
                    if (i < quality)
                    {
                        _stars[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        _stars[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the stars from the "Itemstar" child's ItemQualityInfo and the name label from the
        /// "Label" child, logging when either comes back null.
        /// </summary>
        private void SetPrivate()
        {
            _stars = transform.FindChild("Itemstar").GetComponent<ItemQualityInfo>().Stars;

            if (_stars == null)
            {
                Debug.LogError("[InfiniteItemStarBehavior.SetPrivate] _stars is null. GameObject : " + gameObject.name);
            }

            ItemName = transform.FindChild("Label").GetComponent<UILabel>();

            if (ItemName == null)
            {
                Debug.LogError("[InfiniteItemStarBehavior.SetPrivate] _itemName is null. GameObject : " + gameObject.name);
            }
        }
    }
}
