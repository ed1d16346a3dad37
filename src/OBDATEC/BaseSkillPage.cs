/*
 * Base class for popup skill pages. TurnOn refreshes the content for a skill before activating the
 * page, and TurnOff deactivates it. Subclasses override RefreshInfo and CheckNeedDisplay, whose
 * default says the page never needs showing.
 */
using UnityEngine;

namespace OBDATEC
{
    public class BaseSkillPage : MonoBehaviour 
    {
        public virtual void TurnOn(int skillID) 
        {
            RefreshInfo(skillID);
            gameObject.SetActive(true);
        }
        
        public virtual void TurnOff() 
        {
            gameObject.SetActive(false);
        }
        
        public virtual bool CheckNeedDisplay(int skillID) 
        {
            return false;
        }
        
        protected int _currentSkillID;
        
        protected virtual void RefreshInfo(int skillID) 
        {
            _currentSkillID = skillID;
        }
    }
}
