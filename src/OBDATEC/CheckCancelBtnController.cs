/*
 * Cancel button for the check page. Refresh shows the enabled sprite, makes it the press-tween
 * target, sets the key 408 caption and hooks the handler. A press turns off every assigned page in
 * LearnPages.
 */
using UnityEngine;

namespace OBDATEC
{
    public class CheckCancelBtnController : MonoBehaviour 
    {
        public UISprite EnableSprite;
        public UIButton Button;
        public UILabel Label;
        public BaseSkillPage[] LearnPages;
        
        private int _skillID;
        
        public void Refresh(int skillID)
        {
            _skillID = skillID;
            
            EnableSprite.gameObject.SetActive(true);
            Button.tweenTarget = EnableSprite.gameObject;
            
            Label.text = Localization.Get ("408");
            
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
        
        /// <summary>
        /// Fills any reference left unset: the sprite from child "button", the button from this
        /// object and the label from child "Cancel". If LearnPages is empty, it uses the
        /// BaseSkillPage two levels up. Refresh reads these fields, so they must be set before
        /// Refresh runs.
        /// </summary>
        void Start()
        {
            Transform self = gameObject.GetComponent<Transform>();
            
            if (EnableSprite == null) {
                EnableSprite = self.Find ("button").GetComponent<UISprite> ();
            }
            
            if (Button == null)
            {
                Button = gameObject.GetComponent<UIButton>();
            }
            
            if (Label == null) {
                Label = self.Find ("Cancel").GetComponent<UILabel> ();
            }
            
            if (LearnPages.Length == 0)
            {
                LearnPages = new BaseSkillPage[1];
                LearnPages[0] = self.parent.parent.GetComponent<BaseSkillPage>();
            }
        }
    }
}
