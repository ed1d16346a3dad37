/*
 * Close button of the failure page. Refresh looks up the UIButton on child "button" if none was
 * assigned, shows the enabled sprite as its press target and hooks the handler. A press turns off
 * every assigned page in LearnPages.
 */
using UnityEngine;

namespace OBDATEC
{
    public class FailBtnController : MonoBehaviour 
    {
        public UISprite EnableSprite;
        public UIButton Button;
        public BaseSkillPage[] LearnPages;
        
        private int _skillID;
        
        public void Refresh(int skillID)
        {
            
            if (Button == null)
            {
                Transform self = gameObject.GetComponent<Transform>();
                self = self.Find ("button");
                
                if(self != null)
                {
                    Button = self.GetComponent<UIButton>();
                }
            }
            
            _skillID = skillID;
            
            // EnableSprite is never looked up, so it must be assigned in the inspector.
            EnableSprite.gameObject.SetActive(true);
            Button.tweenTarget = EnableSprite.gameObject;
            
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
