/*
 * Shows one equipment slot as equipped or empty. Init and each slot update for this PosType fetch
 * the equipment in that position from the equip mediator and swap the sprite, and clicks hand that
 * equipment, possibly null, to the main UI's selection handler. The update handler stays
 * registered only while the component is enabled.
 */
using UnityEngine;
using OBDATEC;

namespace OBDATEC
{
    public class EquipSlotCell : MonoBehaviour
    {
        public UISprite EquipSlotSprite;

        public EquipPosType PosType;

        public string EquipedSpriteName;

        public string UnequipedSpriteName;

        private string _equipPos;

        private Protocol.Equip _currentEquip;

        public string EquipPos
        {
            get {
                // The enum name is computed on first read and cached, so a later change to PosType
                // is not reflected.
                if (_equipPos == null)
                {
                    _equipPos = PosType.ToString();
                }
                return _equipPos;
            }
        }
        
        public void Init()
        {
            _currentEquip = BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos(PosType);
            UpdateCell();
        }

        public void OnEquipSlotClicked()
        {
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnItemBtnSelected(_currentEquip);
            
        }

        public void OnEquipSlotUpdate(EquipPosType equipPos)
        {
            // Slot updates are broadcast to every registered cell, so this filter keeps each cell
            // to its own position.
            if (equipPos == PosType)
            {
                _currentEquip = BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos(PosType);
                UpdateCell();
            }
        }
        
        void OnEnable()
        {
            BasePlayerInfoMediator<EquipMediator>.Instance.OnEquipSlotUpdateCallback += OnEquipSlotUpdate;
        }
        void OnDisable()
        {
            BasePlayerInfoMediator<EquipMediator>.Instance.OnEquipSlotUpdateCallback -= OnEquipSlotUpdate;
        }

        void UpdateCell()
        {
            // A null equipment means the position is empty.
            if (_currentEquip != null)
            {
                EquipSlotSprite.spriteName = EquipedSpriteName;
            }
            else
            {
                EquipSlotSprite.spriteName = UnequipedSpriteName;
            }
        }

    }

}
