/*
 * Page indicator dots share one static selection, so at most one dot shows its glow at a time. A
 * click on an unselected dot asks the store list to select that dot's page.
 */
using UnityEngine;

namespace OBDATEC
{
    public class PageDot : MonoBehaviour
    {
        public int Page;
        [SerializeField] private UISprite _glow;
        [SerializeField] private UIObjStoreList _storeList;

        static PageDot toggledOne = null;

        public bool IsToggled
        {
            get
            {
                return toggledOne == this;
            }
        }

        /// <summary>
        /// Returns false when this dot is already selected. Otherwise it moves the glow from the
        /// previously selected dot to this one.
        /// </summary>
        public bool ToggleThis()
        {
            if(IsToggled) return false;

            if(toggledOne != null) toggledOne.Select(false);

            Select(true);

            toggledOne = this;

            return true;
        }

        void OnClick()
        {
            if(!IsToggled) _storeList.SelectPage(Page);
        }

        void Select(bool enable)
        {
            _glow.gameObject.SetActive(enable);
        }
    }
}
