/*
 * Holds the four left-hand skill slots of the skill-slot page and passes their selection on to the
 * owning UIObjSkillSlotPageUnite. Slot IDs run 1 to 4 and map to LeftSlots indexes 0 to 3 by
 * subtracting one. SetSlotSkill and _setSelectSlot match on each slot's SlotID field, while
 * ExclusiveFactionSkillSlotID reports the index plus one. A click goes from a child slot to
 * OnSlotClick, which records the slot, updates every slot's highlight and forwards the click to
 * the owner. Start checks the inspector references and removes the component if any of them is
 * missing.
 */
using UnityEngine;
using Zenlebex.Framework;
using OBDATEC.Common;

namespace OBDATEC
{
    public class UIObjSkillSlotLeft : UIObject
    {
        private const int _slotCount = 4;

        public UIObjSkillSlotPageUnite Owner;
        public UIObjSkillSlotLeftSlot[] LeftSlots;

        /// <summary>
        /// 0 until the first slot click; valid slot IDs start at 1.
        /// </summary>
        private int _nowSelectSlot;

        public int NowSelectSlot
        {
            get { return _nowSelectSlot; }
        }

        public int SlotCount
        {
            get
            {
                return _slotCount;
            }
        }

        public void OnSlotClick(int slotID, int skillID)
        {
            _nowSelectSlot = slotID;
            // Setting the clicked slot to true again changes nothing, because IsSelect acts only
            // on a changed value, so this does not loop back here. Every other slot is set to
            // false.
            _setSelectSlot(_nowSelectSlot);
            Owner.OnSlotClick(slotID, skillID);
        }

        public void SetSlotSkill(int slotID, int skillID)
        {
            for (int i = 0; i < _slotCount; i++)
            {
                if (LeftSlots[i].SlotID == slotID)
                {
                    LeftSlots[i].OnSlotSet(skillID);
                }
            }
        }

        /// <summary>
        /// Returns the SlotID of the last slot holding skillID, or 0 when none does. Only positive
        /// SkillIDs count, so a query for 0 or a negative ID always returns 0, even though empty
        /// slots hold -2.
        /// </summary>
        public int IsSkillInSlot(int skillID)
        {
            int slotID = 0;
            for (int i = 0; i < _slotCount; i++)
            {
                if (LeftSlots[i].SkillID > 0 && LeftSlots[i].SkillID == skillID)
                {
                    slotID = LeftSlots[i].SlotID;
                }
            }

            return slotID;
        }

        /// <summary>
        /// True when ExclusiveFactionSkillSlotID finds a conflicting slot. A failed table lookup
        /// also gives false, because that method then returns 0.
        /// </summary>
        public bool IsExclusiveFactionSkillInSlot(int skillID)
        {
            return !(ExclusiveFactionSkillSlotID(skillID) == 0);
        }

        /// <summary>
        /// Finds a slot whose skill differs from skillID and belongs to an exclusive group with the
        /// same faction as skillID's group. Example: skill 101's group has FactionID 3, and
        /// LeftSlots[2] holds skill 205, whose group is exclusive with FactionID 3, so the result
        /// is 3. Only the other slot's group has to be exclusive. Returns 0 when nothing conflicts,
        /// or after logging when any table lookup fails.
        /// </summary>
        public int ExclusiveFactionSkillSlotID(int skillID)
        {
            int skillFaction = 0;
            if (BaseData<int, SkillMainData>.Data.ContainsKey(skillID))
            {
                SkillMainData data = BaseData<int, SkillMainData>.Data[skillID];
                if (BaseData<int, SkillGroupData>.Data.ContainsKey(data.GroupID))
                {
                    skillFaction = BaseData<int, SkillGroupData>.Data[data.GroupID].FactionID;
                }
                else
                {
                    Debug.LogError("[UIObjSkillSlotLeft.ExclusiveFactionSkillSlotID] Invalid data.GroupID in SkillGroupData. data.GroupID: " + data.GroupID
                        + ", skillID: " + skillID);
                    return 0;
                }
            }
            else
            {
                Debug.LogError("[UIObjSkillSlotLeft.ExclusiveFactionSkillSlotID] Invalid skillID in SkillMainData. skillID: " + skillID);
                return 0;
            }
            for (int i = 0; i < _slotCount; i++)
            {
                // Skips empty slots and any slot already holding the same skill, so placing a
                // skill again does not count as a conflict with itself.
                if (LeftSlots[i].SkillID > 0 && LeftSlots[i].SkillID != skillID)
                {
                    if (BaseData<int, SkillMainData>.Data.ContainsKey(LeftSlots[i].SkillID))
                    {
                        SkillMainData data = BaseData<int, SkillMainData>.Data[LeftSlots[i].SkillID];
                        if (BaseData<int, SkillGroupData>.Data.ContainsKey(data.GroupID))
                        {
                            if (BaseData<int, SkillGroupData>.Data[data.GroupID].IsExclusive
                                && BaseData<int, SkillGroupData>.Data[data.GroupID].FactionID == skillFaction)
                            {
                                // Converts from the array index, which equals the slot's SlotID
                                // only when LeftSlots is ordered by SlotID.
                                return LeftSlotsIndexToSlotID(i);
                            }
                        }
                        else
                        {
                            Debug.LogError("[UIObjSkillSlotLeft.ExclusiveFactionSkillSlotID] Invalid data.GroupID in SkillGroupData. data.GroupID: " + data.GroupID
                                + ", LeftSlots[i].SkillID: " + LeftSlots[i].SkillID);
                            return 0;
                        }
                    }
                    else
                    {
                        Debug.LogError("[UIObjSkillSlotLeft.ExclusiveFactionSkillSlotID] Invalid skillID in SkillMainData. LeftSlots[i].SkillID: " + LeftSlots[i].SkillID);
                        return 0;
                    }
                }
            }
            return 0;
        }

        public int SlotIDToLeftSlotsIndex(int slotID)
        {
            return slotID - 1;
        }

        public int LeftSlotsIndexToSlotID(int leftSlotsIndex)
        {
            return leftSlotsIndex + 1;
        }

        /// <summary>
        /// Nothing follows the early return. The effect of the check is that the component is
        /// removed when a reference is missing.
        /// </summary>
        private void Start()
        {
            if (checkPublicAvailability())
            {
                return;
            }
        }

        /// <summary>
        /// On failure it logs, calls Destroy(this), which removes only this component, and returns
        /// true. More than four entries pass the length check, but only the first four are ever
        /// used.
        /// </summary>
        private bool checkPublicAvailability()
        {
            if (Owner == null)
            {
                Debug.LogError("[UIObjSkillSlotLeft.checkPublicAvailability] Owner is null. gameObject.name: " + gameObject.name);
                Destroy(this);
                return true;
            }
            if (LeftSlots.Length < _slotCount)
            {
                Debug.LogError("[UIObjSkillSlotLeft.checkPublicAvailability] LeftSlots[] Length issue. gameObject.name: " + gameObject.name
                    + ", LeftSlots.Length: " + LeftSlots.Length);
                Destroy(this);
                return true;
            }
            for (int i = 0; i < _slotCount; i++)
            {
                if (LeftSlots[i] == null)
                {
                    Debug.LogError("[UIObjSkillSlotLeft.checkPublicAvailability] LeftSlots[i] is null. gameObject.name: " + gameObject.name
                        + ", index: " + i);
                    Destroy(this);
                    return true;
                }
            }

            return false;
        }

        private void _setSelectSlot(int slotID)
        {
            for (int i = 0; i < _slotCount; i++)
            {
                LeftSlots[i].SetSelectActive(LeftSlots[i].SlotID == slotID);
            }
        }
    }
}
