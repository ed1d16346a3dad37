/*
 * Skill page for entries not yet started; it refreshes the requirements, info, learn button and
 * exp need for one id.
 */
using UnityEngine;

namespace OBDATEC
{
    using Common;

    public class NotLearnedPage : BaseSkillPage
    {
        public LearnBtnController DecisionBtnController;
        public SkillNeedController RequestController;
        public SkillInfoDisplayer InfoDisplayer;
        public SkillExpRequest ExpRequest;
        
        /// <summary>
        /// Returns false when any prerequisite has the same group and a level exactly one lower.
        /// Example: a group 7, level 3 skill with a group 7, level 2 prerequisite gives false. An
        /// empty prerequisite list gives true.
        /// </summary>
        public override bool CheckNeedDisplay(int skillID)
        {
            SkillMainData maindata = SkillMainData.Data[skillID];
            foreach (var item in SkillLearnData.Data[skillID].SkillIDPreReq)
            {
                SkillMainData preMainData = SkillMainData.Data[item];
                if (preMainData.GroupID == maindata.GroupID && preMainData.Level == maindata.Level-1)
                    return false;
            }

            return true;
        }

        protected override void RefreshInfo(int skillID)
        {
            base.RefreshInfo(skillID);

            RequestController.Refresh(skillID);
            InfoDisplayer.Refresh(skillID);
            DecisionBtnController.RefreshLearnBtn(skillID);
            ExpRequest.Refresh(skillID);
        }
    }
}
