/*
 * A pre-check popup that shows an item's details before enchanting. Init shows it, passes the item
 * to AccessoryItemInfo and wires the backdrop button to close it. OnClickEnchant hands the same
 * item to EnchantRoot.SetUpConfrim and hides the popup.
 */
using UnityEngine;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class EnchantCheck : MonoBehaviour
    {
        [SerializeField]
        private GameObject _blackButton;
        [SerializeField]
        private EnchantRoot _enchantRoot;
        [SerializeField]
        private AccessoryItemInfo _accessoryItemInfo;
        
        private ItemBase _itemBase;

        public void Init(ItemBase itemBase)
        {
            UIUtility.ObjectSetActive(gameObject, true, this);
            _accessoryItemInfo.TurnOn(itemBase);
            _itemBase = itemBase;

            // Assigning onClick replaces the earlier handler, so calling Init again does not stack
            // handlers.
            if (_blackButton != null) UIEventListener.Get(_blackButton).onClick = (blackButton) =>{ OnClickReturn(); };
        }

        public void OnClickEnchant()
        {
            _enchantRoot.SetUpConfrim(_itemBase);
            UIUtility.ObjectSetActive(gameObject, false, this);
        }

        public void OnClickReturn()
        {
            UIUtility.ObjectSetActive(gameObject, false, this);
        }
    }
}
