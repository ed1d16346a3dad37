/*
 * Shows a popup for one item: ShowInfo fills the name, description and icon, turns on the first
 * itemQuality star sprites and shows MainBody. OnClicked hides that same number of stars and the
 * body, using the count kept in _starIndex, so it relies on ShowInfo having run first.
 */
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
    public class UIItemInfoHelper : MonoBehaviour
    {
        public GameObject MainBody;
        public TweenPosition Tweener;
        public UILabel ItemName;
        public UILabel ItemDescription;
        public UISprite ItemIcon;
        public UISprite[] ItemQuality;
        public Vector3 Start;
        public Vector3 Center;
        public Vector3 End;
        /// <summary>
        /// Star count from the last ShowInfo, kept so OnClicked switches off exactly the stars that
        /// were switched on.
        /// </summary>
        private int _starIndex;

        
        public void OnClicked()
        {
            SetQualitySprite(false , _starIndex);
            MainBody.SetActive(false);
        }

        public void ShowInfo(string itemName, string itemDes, string iconName, int itemQuality)
        {
            _starIndex = itemQuality;
            ItemName.text = itemName;
            ItemDescription.text = itemDes;
            ItemIcon.spriteName = iconName;
            SetQualitySprite(true, itemQuality);
            MainBody.SetActive(true);
        }

        /// <summary>
        /// length is a count of stars starting at index 0, so length 3 toggles ItemQuality[0], [1]
        /// and [2]; null slots are skipped and 0 touches nothing.
        /// </summary>
        private void SetQualitySprite(bool active, int length)
        {
            for (int i = 0; i < length; i++)
            {
                if (ItemQuality[i] != null)
                    ItemQuality[i].gameObject.SetActive(active);
            }
        }
    }
}
