/*
 * Store filter button that acts as one of a set of mutually exclusive toggles. A static field
 * remembers which icon is toggled on. A click flips this icon, switches off the previously toggled
 * icon, and reports either this icon's filter type or All to MainUIMediator. Setting FilterType
 * picks the sprite, or swaps to the All label for ItemFilterType.All.
 */
using UnityEngine;


namespace OBDATEC
{
    public class UIObjStoreFilterIcon : MonoBehaviour 
    {
        [SerializeField]private UIButton _button;
        [SerializeField]private UISprite _iconSprite;
        [SerializeField]private UILabel  _all;
        [SerializeField]private UISprite _glow;
        
        private ItemFilterType _filterType;
        private bool _isToggle;
        /// <summary>
        /// Shared by every filter icon and holds the one currently toggled on, or null when none
        /// is.
        /// </summary>
        private static UIObjStoreFilterIcon _toggleIcon = null;
        
        public ItemFilterType FilterType
        {
            get
            {
                return _filterType;
            }
            set
            {
                _filterType = value;
                UpdateFilterIcon();
            }
        }
        
        public bool IsToggle
        {
            get
            {
                return _isToggle;
            }
            set
            {
                // Returns early on an unchanged value, so the glow and alpha change only when the
                // state really changes.
                if(_isToggle == value) return;
                _isToggle = value;
                _glow.gameObject.SetActive(_isToggle);
                _iconSprite.alpha = _isToggle? 1.0f : 0.5f;
            }
        }
        
        public void OnClick()
        {
            ToggleSwitch();
            
            if(IsToggle)
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemFilterChanged(_filterType);
            else
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemFilterChanged(ItemFilterType.All);
        }
        
        protected virtual void Awake()
        {
            _all.gameObject.SetActive(false);
            // Setting the field to true first makes the property setter get past its early return,
            // so the glow is hidden and alpha set to 0.5 at startup.
            _isToggle = true;
            IsToggle = false;
        }
        
        private void UpdateFilterIcon()
        {
            switch(FilterType)
            {
                case ItemFilterType.Item:
                    _iconSprite.spriteName = "60670077";
                    break;
                case ItemFilterType.Portion:
                    _iconSprite.spriteName = "60670076";
                    break;
                case ItemFilterType.Avatar:
                    _iconSprite.spriteName = "60670080";
                    break;
                case ItemFilterType.Decoration:
                    _iconSprite.spriteName = "60670079";
                    break;
                // Furniture and Material share one sprite.
                case ItemFilterType.Furniture:
                case ItemFilterType.Material:
                    _iconSprite.spriteName = "60670078";
                    break;
                // All returns early so the trailing lines that show the icon and hide the All
                // label are skipped.
                case ItemFilterType.All:
                    _iconSprite.gameObject.SetActive(false);
                    _all.gameObject.SetActive(true);
                    return;
            }
            _iconSprite.gameObject.SetActive(true);
            _all.gameObject.SetActive(false);
        }
        
        private void ToggleSwitch()
        {
            // Trace: clicking A while B is on turns A on, turns B off and stores A; clicking A
            // again turns it off, sets the stored A off again with no effect, and clears the field
            // to null.
            IsToggle = !IsToggle;
            
            if (_toggleIcon)
                _toggleIcon.IsToggle = false;
            
            _toggleIcon = IsToggle? this : null;
        }
    }
}
