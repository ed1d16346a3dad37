/*
 * Level-up page for a skill. It displays only when a prerequisite has the same GroupID and a level
 * exactly one lower. That prerequisite is kept as _beforeSkillID and shown in BeforeDisplayer next
 * to the new skill in AfterDisplayer. The learn button, requirement rows and experience cost are
 * refreshed for the new skill.
 */
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
    public class UpgradePage : BaseSkillPage
    {
        #region config
        public LearnBtnController DecisionBtnController;
        public SkillNeedController RequestController;
        public SkillExpRequest ExpRequest;
        public SkillInfoDisplayer BeforeDisplayer;
        public SkillInfoDisplayer AfterDisplayer;
        private int _beforeSkillID;
        #endregion

        /// <summary>
        /// For example, a level-3 skill whose prerequisites include the same group's level-2 skill
        /// returns true. The first match wins, and each prerequisite checked is logged.
        /// </summary>
        public override bool CheckNeedDisplay(int skillID)
        {
            SkillMainData currSkillData = BaseData<int, SkillMainData>.Data[skillID];
            foreach (var preSkillID in BaseData<int, SkillLearnData>.Data[skillID].SkillIDPreReq)
            {
                Debug.Log(this + preSkillID.ToString());
                SkillMainData prevSkillData = BaseData<int, SkillMainData>.Data[preSkillID];
                if (prevSkillData.GroupID == currSkillData.GroupID && prevSkillData.Level == currSkillData.Level - 1)
                {
                    _beforeSkillID = preSkillID;
                    return true;
                }
            }
            return false;
        }

        protected override void RefreshInfo(int skillID)
        {
            base.RefreshInfo(skillID);
            DecisionBtnController.RefreshLearnBtn(skillID);
            RequestController.Refresh(skillID);
            ExpRequest.Refresh(skillID);
            AfterDisplayer.Refresh(skillID);
            // _beforeSkillID comes from the last CheckNeedDisplay call; if none matched, it holds
            // an earlier value or the default 0.
            BeforeDisplayer.Refresh(_beforeSkillID);
        }


    }
}
