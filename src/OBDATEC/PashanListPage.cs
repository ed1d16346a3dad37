/*
 * List-side page for derived skills. It keeps the last skill ID passed to RefreshInfo and exposes
 * it through SkillID. It uses the same display rule as the other derived-skill pages: only the
 * deri_nonLearnable and deri_Learnable states display. All other states, including any not listed
 * in the switch, return false.
 */
using UnityEngine;

namespace OBDATEC
{
    public class PashanListPage : BaseSkillPage
    {
        private int _skillID;

        public int SkillID
        {
            get { return _skillID; }
        }

        public override bool CheckNeedDisplay(int skillID)
        {
            SkillShowInfo.ShowState showState = SkillShowInfo.GetShowState(skillID);
            switch (showState)
            {
                // 常规处理
                case SkillShowInfo.ShowState.new_nonLearnable:
                case SkillShowInfo.ShowState.new_Learnable:
                case SkillShowInfo.ShowState.nonLearnable:
                case SkillShowInfo.ShowState.Learnable:
                case SkillShowInfo.ShowState.lvUp_nonLearnable:
                case SkillShowInfo.ShowState.lvUp_Learnable:
                    return false;

                // 通过PashanList.htm读入
                case SkillShowInfo.ShowState.deri_nonLearnable:
                case SkillShowInfo.ShowState.deri_Learnable:
                    return true;

                // 无技能或者已满级的显示部件不需要显示
                case SkillShowInfo.ShowState.allMAX:
                case SkillShowInfo.ShowState.notInShowList:
                case SkillShowInfo.ShowState.neverLearnable:
                case SkillShowInfo.ShowState.preLearnedTag:
                    return false;
            }
            return false;
        }

        /// <summary>
        /// The ID is stored before the base refresh runs, so SkillID already matches the skill
        /// being refreshed.
        /// </summary>
        protected override void RefreshInfo(int skillID)
        {
            _skillID = skillID;
            base.RefreshInfo(skillID);
        }
    }
}
