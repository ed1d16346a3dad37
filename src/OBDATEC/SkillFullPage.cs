/*
 * Lets the player put the shown skill into, or take it out of, the slot selected in Deploy.
 * EquipSkill and UnEquipSkill send the slot change (skill 0 clears the slot), subscribe SlotChange
 * and switch to the "SkillSlotPage1" group. When the change is confirmed, SlotChange unsubscribes
 * and refreshes. RefreshInfo shows Equip or UnEquip depending on whether the slot already holds
 * this skill.
 */
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
    public class SkillFullPage : BaseSkillPage
    {
        public SkillInfoDisplayer AfterDisplayer;
        public UIObjSkillInfo Skillinfocs;
        public UIObjDeploy Deploy;

        public GameObject Equip;
        public GameObject UnEquip;

        /// <summary>
        /// The skill last passed to RefreshInfo; the equip calls and SlotChange both use it.
        /// </summary>
        private int skill;

        public void EquipSkill()
        {
            // Slots 0 through 8 are accepted; any other SelectSlot value does nothing.
            if (Deploy != null && Deploy.SelectSlot >= 0 && Deploy.SelectSlot <= 8)
            {
                BasePlayerInfoMediator<SkillMediator>.Instance.SendChangeSkillSlot(Deploy.SelectSlot, skill);
                BasePlayerInfoMediator<SkillMediator>.Instance.OnSkillSlotChangedCallback += SlotChange;
                Skillinfocs.ChangeGroup("SkillSlotPage1");
            }
        }

        public void UnEquipSkill()
        {
            if (Deploy != null && Deploy.SelectSlot >= 0 && Deploy.SelectSlot <= 8)
            {
                BasePlayerInfoMediator<SkillMediator>.Instance.SendChangeSkillSlot(Deploy.SelectSlot, 0);
                BasePlayerInfoMediator<SkillMediator>.Instance.OnSkillSlotChangedCallback += SlotChange;
                Skillinfocs.ChangeGroup("SkillSlotPage1");
            }
        }

        public override bool CheckNeedDisplay(int skillID)
        {
            return true;
        }

        protected override void RefreshInfo(int skillID)
        {
            skill = skillID;

            AfterDisplayer.Refresh(skillID);

            if (BaseData<int, SkillMainData>.Data.ContainsKey(skillID))
            {
                if (Deploy.SelectSlot >= 0 && Deploy.SelectSlot <= 8)
                {
                    // For example, if slot 3 holds skill 1201 and 1201 is shown, only UnEquip
                    // appears. For any other skill, only Equip appears.
                    if (BasePlayerInfoMediator<SkillMediator>.Instance.GetSkillBySlot(Deploy.SelectSlot) == skillID)
                    {
                        Equip.SetActive(false);
                        UnEquip.SetActive(true);
                    }
                    else
                    {
                        Equip.SetActive(true);
                        UnEquip.SetActive(false);
                    }
                }
                else
                {
                    Equip.SetActive(false);
                    UnEquip.SetActive(false);
                }
            }
            else
            {
                Equip.SetActive(false);
                UnEquip.SetActive(false);
            }
        }



        /// <summary>
        /// Unsubscribes first so each request refreshes once. The callback's own arguments are
        /// ignored, and the stored skill is refreshed.
        /// </summary>
        private void SlotChange(int slot, int skillID)
        {
            BasePlayerInfoMediator<SkillMediator>.Instance.OnSkillSlotChangedCallback -= SlotChange;
            RefreshInfo(skill);
        }
    }
}
