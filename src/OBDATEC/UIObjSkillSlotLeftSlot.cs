/*
 * One selectable skill slot on the left side of the skill-slot page. OnSlotSet stores the skill ID
 * and fills the name, icon and level labels from the skill tables, using a blank-slot sprite for
 * an unknown ID. Selection goes through the IsSelect setter, which shows SelectGlow and, when
 * turning on, calls the owner's OnSlotClick. Slot 1 selects itself shortly after Start.
 */
using Zenlebex.Framework;
using OBDATEC.Common;
using UnityEngine;

namespace OBDATEC
{
    public class UIObjSkillSlotLeftSlot : UIObject
    {
        private const int SlotIDMax = 4;
        const string _nullSkillBottom = "skill_bottom";

        public UIObjSkillSlotLeft Owner;
        public int SlotID;
        public GameObject SelectGlow;
        public UISprite SkillIcon;
        public UILabel SkillName;
        public UILabel SkillLV;

        /// <summary>
        /// -2 marks an empty slot. UIObjSkillSlotLeft treats any SkillID that is not positive as
        /// empty.
        /// </summary>
        private int _skillID = -2;
        /// <summary>
        /// Null until the first assignment, so the first set always applies. Reading IsSelect
        /// before then throws InvalidOperationException from Nullable.Value.
        /// </summary>
        private bool? _isselect = null;
        public bool IsSelect
        {
            get { return _isselect.Value; }
            // Acts only on a change. This ends the cycle with UIObjSkillSlotLeft.OnSlotClick,
            // whose _setSelectSlot sets this slot to true a second time.
            protected set
            {
                if (_isselect == null || _isselect.Value != value)
                {
                    _isselect = value;
                    if (_isselect.Value)
                    {
                        Owner.OnSlotClick(SlotID, _skillID);
                    }
                    SelectGlow.SetActive(_isselect.Value);
                }
            }
        }

        public int SkillID
        {
            get
            {
                return _skillID;
            }
        }

        public void OnBtnClick()
        {
            SetSelectActive(true);
        }

        public void SetSelectActive(bool isactive)
        {
            IsSelect = isactive;
        }

        public void OnSlotSet(int skillID)
        {
            _skillID = skillID;
            if (BaseData<int, SkillMainData>.Data.ContainsKey(_skillID))
            {
                // The Icontable key is the group ID as a string. When there is no entry, the group
                // ID text itself is used as the sprite name.
                string groupID = BaseData<int, SkillMainData>.Data[_skillID].GroupID.ToString();
                SkillName.text = Localization.Get("900") + SlotID;
                if (BaseData<string, Icontable>.Data.ContainsKey(groupID))
                {
                    SkillIcon.spriteName = BaseData<string, Icontable>.Data[groupID].IconID;
                }
                else
                {
                    SkillIcon.spriteName = groupID;
                }
                // Derived skills show a fixed localized suffix instead of their level from the
                // table.
                if (SkillShowInfo.IsDerivation(_skillID))
                {
                    SkillLV.text = Localization.Get("281") + Localization.Get("695");
                }
                else
                {
                    SkillLV.text = Localization.Get("281") + BaseData<int, SkillMainData>.Data[_skillID].Level.ToString();
                }
            }
            else
            {
                SkillName.text = Localization.Get("900") + SlotID;
                SkillIcon.spriteName = _nullSkillBottom;
                SkillLV.text = string.Empty;
            }

            // Every set ends with the slot deselected. If the slot was selected, its glow goes off
            // and the owner is not told.
            SetSelectActive(false);
        }

        private void Start()
        {
            if (checkPublicAvailability())
            {
                return;
            }
            if (SlotID == 1)
            {
                // Invoke looks the method up by name, so the string must match OnBtnClick. The 0.1
                // s delay moves the auto-select out of this frame, so an OnSlotSet in the same
                // frame, which ends by deselecting, does not undo it.
                Invoke("OnBtnClick", 0.1f);
            }
        }

        /// <summary>
        /// Requires SlotID in 1..SlotIDMax and all inspector references set. On failure it logs,
        /// removes this component and returns true.
        /// </summary>
        private bool checkPublicAvailability()
        {
            if (SlotID <= 0 || SlotID > SlotIDMax)
            {
                Debug.LogError("[UIObjSkillSlotLeftSlot.UIObjSkillSlotLeftSlot] invalid SlotID. SlotID: " + SlotID);
                Destroy(this);
                return true;
            }
            if (Owner == null)
            {
                Debug.LogError("[UIObjSkillSlotLeftSlot.UIObjSkillSlotLeftSlot] Owner is null. gameObject.name: " + gameObject.name);
                Destroy(this);
                return true;
            }
            if (SelectGlow == null)
            {
                Debug.LogError("[UIObjSkillSlotLeftSlot.UIObjSkillSlotLeftSlot] SelectGlow is null. gameObject.name: " + gameObject.name);
                Destroy(this);
                return true;
            }
            if (SkillIcon == null)
            {
                Debug.LogError("[UIObjSkillSlotLeftSlot.UIObjSkillSlotLeftSlot] SkillIcon is null. gameObject.name: " + gameObject.name);
                Destroy(this);
                return true;
            }
            if (SkillName == null)
            {
                Debug.LogError("[UIObjSkillSlotLeftSlot.UIObjSkillSlotLeftSlot] SkillName is null. gameObject.name: " + gameObject.name);
                Destroy(this);
                return true;
            }
            if (SkillLV == null)
            {
                Debug.LogError("[UIObjSkillSlotLeftSlot.UIObjSkillSlotLeftSlot] SkillLV is null. gameObject.name: " + gameObject.name);
                Destroy(this);
                return true;
            }

            return false;
        }
    }
}
