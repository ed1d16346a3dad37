/*
 * Confirmation popup for learning one skill; it fades in and out through FadeForPage. TurnOn
 * starts the fade-in, then refreshes the name, the info text and both buttons before activating
 * the page. TurnOff starts the fade-out and leaves deactivation to BaseTurnOff, which runs when
 * the tween ends.
 */
using UnityEngine;

using Zenlebex.Framework;

namespace OBDATEC
{
    using Common;
    
    public class CheckPage : BaseSkillPage
    {
        public UILabel SkillNameLabel;
        public UILabel Info;
        public CheckOKBtnController CheckOKBtnController;
        public CheckCancelBtnController CheckCancelBtnController;
        public FadeForPage FadeForPage;
        
        private int _skillID;
        
        public override void TurnOn(int skillID)
        {
            
            if (FadeForPage == null)
                FadeForPage = gameObject.GetComponent<FadeForPage>();
            
            FadeForPage.OnFade(1);
            
            base.TurnOn(skillID);
        }
        
        public override void TurnOff()
        {
            
            FadeForPage.OnFade(0);
            
            // Deactivating now would cut the fade short, so BaseTurnOff (looked up by name) does
            // it later. TurnOff needs FadeForPage to be set already, either in the inspector or by
            // an earlier TurnOn.
            FadeForPage.TweenAlpha.AddOnFinished(new EventDelegate(this, "BaseTurnOff"));
        }
        
        protected override void RefreshInfo(int skillID)
        {
            _skillID = skillID;
            base.RefreshInfo(skillID);
            
            SkillNameLabel.text = Localization.Get ("N"+skillID);
            
            // The exp requirement is cast to int, so a fractional value is truncated: 12.7 shows
            // as 12.
            Info.text = string.Format(Localization.Get("492"), Localization.Get ("N"+skillID), SkillMainData.Data[skillID].Level.ToString(), ((int)SkillLearnData.Data[skillID].SkillLearnExpReq).ToString());
            
            CheckOKBtnController.Refresh(skillID);
            CheckCancelBtnController.Refresh(skillID);
        }
        
        void Start()
        {
            gameObject.SetActive(false);
            
        }
        
        void BaseTurnOff()
        {
            // Unregistering stops later fades, such as the next fade-in, from also deactivating
            // the page. It relies on this new delegate matching the one that was registered.
            FadeForPage.TweenAlpha.RemoveOnFinished(new EventDelegate(this, "BaseTurnOff"));

            base.TurnOff();
        }
    }
}
