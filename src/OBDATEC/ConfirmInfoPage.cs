/*
 * Learn-confirmation page that maps a clicked skill id to the id it should describe, then
 * refreshes its child widgets with that id. New and plain entries keep their id, level-up entries
 * use the id one above, and every other state maps to 0 and hides the page. RefreshInfo repeats
 * the mapping from CheckNeedDisplay, so TurnOn gives the same result whether or not
 * CheckNeedDisplay ran first.
 */
using UnityEngine;

namespace OBDATEC
{
    public class ConfirmInfoPage : BaseSkillPage 
    {
        public OkBtnController OkBtnController;
        public CancelBtnController CancelBtnController;
        public SkillNeedController RequestController;
        public SkillLearnInfoDisplayer InfoDisplayer;
        public SkillExpRequest ExpRequest;
        
        private int _skillID;
        
        /// <summary>
        /// Example: skill 1203 in lvUp_Learnable stores 1204 and returns true; in allMAX it stores
        /// 0 and returns false. Only the group matters here (new, plain or level-up), not whether
        /// the skill is learnable.
        /// </summary>
        public override bool CheckNeedDisplay(int skillID)
        {
            SkillShowInfo.ShowState state = SkillShowInfo.GetShowState(skillID);
            switch (state)
            {
                case SkillShowInfo.ShowState.new_nonLearnable:
                    _skillID = skillID;
                    return true;
                case SkillShowInfo.ShowState.new_Learnable:
                    _skillID = skillID;
                    return true;
                case SkillShowInfo.ShowState.nonLearnable:
                    _skillID = skillID;
                    return true;
                case SkillShowInfo.ShowState.Learnable:
                    _skillID = skillID;
                    return true;
                case SkillShowInfo.ShowState.lvUp_nonLearnable:
                    _skillID = skillID + 1;
                    return true;
                case SkillShowInfo.ShowState.lvUp_Learnable:
                    _skillID = skillID + 1;
                    return true;
                case SkillShowInfo.ShowState.deri_nonLearnable:
                    _skillID = 0;
                    return false;
                case SkillShowInfo.ShowState.deri_Learnable:
                    _skillID = 0;
                    return false;
                case SkillShowInfo.ShowState.allMAX:
                    _skillID = 0;
                    return false;
                case SkillShowInfo.ShowState.notInShowList:
                    _skillID = 0;
                    return false;
                case SkillShowInfo.ShowState.neverLearnable:
                    _skillID = 0;
                    return false;
                case SkillShowInfo.ShowState.preLearnedTag:
                    _skillID = 0;
                    return false;
                default:
                    _skillID = 0;
                    return false;
            }
        }
        
        /// <summary>
        /// Uses the same mapping as CheckNeedDisplay, because TurnOn calls only this method.
        /// </summary>
        protected override void RefreshInfo(int skillID)
        {
            SkillShowInfo.ShowState state = SkillShowInfo.GetShowState(skillID);
            switch (state)
            {
                case SkillShowInfo.ShowState.new_nonLearnable:
                    _skillID = skillID;
                    break;
                case SkillShowInfo.ShowState.new_Learnable:
                    _skillID = skillID;
                    break;
                case SkillShowInfo.ShowState.nonLearnable:
                    _skillID = skillID;
                    break;
                case SkillShowInfo.ShowState.Learnable:
                    _skillID = skillID;
                    break;
                case SkillShowInfo.ShowState.lvUp_nonLearnable:
                    _skillID = skillID + 1;
                    break;
                case SkillShowInfo.ShowState.lvUp_Learnable:
                    _skillID = skillID + 1;
                    break;
                case SkillShowInfo.ShowState.deri_nonLearnable:
                    _skillID = 0;
                    break;
                case SkillShowInfo.ShowState.deri_Learnable:
                    _skillID = 0;
                    break;
                case SkillShowInfo.ShowState.allMAX:
                    _skillID = 0;
                    break;
                case SkillShowInfo.ShowState.notInShowList:
                    _skillID = 0;
                    break;
                case SkillShowInfo.ShowState.neverLearnable:
                    _skillID = 0;
                    break;
                case SkillShowInfo.ShowState.preLearnedTag:
                    _skillID = 0;
                    break;
                default:
                    _skillID = 0;
                    break;
            }
            
            // The base page records the mapped id, not the clicked one.
            base.RefreshInfo(_skillID);
            
            RequestController.Refresh(_skillID);
            InfoDisplayer.Refresh(_skillID);
            // The OK button gets the unmapped id because OkBtnController.Refresh adds one itself
            // for level-up states. Both sides therefore end on the same id.
            OkBtnController.Refresh(skillID);
            CancelBtnController.Refresh(skillID);
            ExpRequest.Refresh(_skillID);
        }
        
        /// <summary>
        /// Hidden at start and shown only through TurnOn.
        /// </summary>
        void Start()
        {
            gameObject.SetActive(false);
            
        }
    }
}
