/*
 * Item cell for avatar items that shows the equipped label only when the avatar holds at least one
 * equipping position.
 */
using UnityEngine;
using OBDATEC;

namespace OBDATEC
{
    public class AvatarCell : BaseItemCell
    {
        public UILabel AvatarEquipLabel;
        public UILabel DescriptionLabel;

        protected override void TurnOn()
        {

            OnInit();
        }
        protected override void TurnOff()
        {

        }

        void OnInit()
        {
            if (AvatarEquipLabel != null)
            {
                // TurnOn is reached only when the item's SrcType matches this cell's Type, so the
                // item is cast to AvatarEquip here.
                Protocol.AvatarEquip avatar = (Protocol.AvatarEquip)_itemInfo;

                if (avatar.AvatarEquipingPos.Count > 0)
                {
                    AvatarEquipLabel.gameObject.SetActive(true);
                }
                else
                {
                    AvatarEquipLabel.gameObject.SetActive(false);
                }
            }
        }
    }
}
