/*
 * Item cell for equipment that shows an equipped marker when the equipment occupies any position
 * and writes its enhance level. While turned on it listens to the equip mediator's slot updates
 * and redraws on each.
 */
using UnityEngine;
using OBDATEC;

namespace OBDATEC
{
    public class EquipCell :BaseItemCell
    {
        public UILabel EquipLabel;
        public UILabel EnhanceLevelLabel;

        protected override void TurnOn()
        {
            // TurnOn and TurnOff must stay paired so the handler is removed when the cell switches
            // to another item type.
            BasePlayerInfoMediator<EquipMediator>.Instance.OnEquipSlotUpdateCallback += UpdateInfo;
            UpdateLabel();
        }

        protected override void TurnOff()
        {
            BasePlayerInfoMediator<EquipMediator>.Instance.OnEquipSlotUpdateCallback -= UpdateInfo;
        }

        /// <summary>
        /// The slot type is ignored, so a change in any slot redraws this cell.
        /// </summary>
        void UpdateInfo(EquipPosType type)
        {
            UpdateLabel();
        }

        void UpdateLabel()
        {
            if (EquipLabel != null)
            {
                Protocol.Equip equip = (Protocol.Equip)_itemInfo;

                if (equip.EquipingPos.Count == 0)
                {
                    EquipLabel.gameObject.SetActive(false);
                }
                else
                {
                    EquipLabel.gameObject.SetActive(true);
                }

                if (EnhanceLevelLabel != null)
                {
                    EnhanceLevelLabel.text = equip.EnhanceLevel.ToString();
                }
            }
        }
    }

}
