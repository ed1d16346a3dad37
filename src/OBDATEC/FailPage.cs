/*
 * Popup shown when a skill cannot be learned. RefreshInfo writes the fixed SYS000009 message
 * whatever the skill is, records the id and refreshes the close button. Start hides the page until
 * TurnOn.
 */
using UnityEngine;

namespace OBDATEC
{
    using Common;
    
    public class FailPage : BaseSkillPage 
    {
        public UILabel Info;
        public FailBtnController FailBtnController;
        
        private int _skillID;
        
        protected override void RefreshInfo(int skillID)
        {
            _skillID = skillID;
            
            Info.text = Localization.Get ("SYS000009");
            
            base.RefreshInfo(skillID);
            FailBtnController.Refresh (skillID);
        }
        
        void Start()
        {
            gameObject.SetActive(false);
        }
    }
}
