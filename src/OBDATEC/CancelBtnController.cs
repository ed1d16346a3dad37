/*
 * Cancel button that sets its caption from localization key 408 and hooks its click handler on
 * each Refresh. A press calls TurnOff on every assigned page in LearnPages and skips empty slots.
 */
using UnityEngine;

namespace OBDATEC
{
    public class CancelBtnController : MonoBehaviour 
    {
        public UIButton Button;
        public UILabel Label;
        public BaseSkillPage[] LearnPages;
        
        public void Refresh(int skillID)
        {
            Label.text = Localization.Get("408");
            
            EventDelegate.Add(Button.onClick, OnBtnPressed);
        }
        
        public void OnBtnPressed()
        {
            for (int i = 0; i < LearnPages.Length; i++)
            {
                if (LearnPages[i] != null)
                {
                    LearnPages[i].TurnOff();
                }
            }
        }
    }
}
