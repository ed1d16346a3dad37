/*
 * Container page that coordinates the derived-skill list and detail pages. It displays only for
 * the two deri_ show states. On refresh it opens ListPage with the skill and gives the skill to
 * InfoPage as the original ID. It then opens InfoPage on the first skill returned by
 * GetPashanSkills for that skill. This makes the detail panel start on the first entry of the
 * list.
 */
using UnityEngine;

namespace OBDATEC
{
    public class PashanPage : BaseSkillPage
    {
        #region config
        public PashanInfoPage InfoPage;
        public PashanListPage ListPage;

        private int _skillID;
        #endregion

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

        protected override void RefreshInfo(int skillID)
        {
            _skillID = skillID;

            base.RefreshInfo(skillID);
            
            ListPage.TurnOn(skillID);
            // Set before InfoPage.TurnOn so that any refresh triggered there already passes the
            // right original ID to its controllers.
            InfoPage.setOriSkillID(skillID);
			// Element 0 is cast to int; an empty result from GetPashanSkills makes this index
			// throw.
			InfoPage.TurnOn((int)BasePlayerInfoMediator<SkillMediator>.Instance.GetPashanSkills(skillID)[0]);
        }
    }
}
