/*
 * Learn button on the skill detail view. RefreshLearnBtn first closes every learn page and the
 * Pashan page, then picks the button's look from the skill's show state. A press asks each page in
 * LearnPages whether it applies to the stored id and opens or closes it accordingly. When the
 * Pashan page applies, the press opens it on the first Pashan skill; finally it marks the id as
 * selected in SkillLearnList.
 */
using UnityEngine;

namespace OBDATEC
{
    public class LearnBtnController : MonoBehaviour 
    {
        public UISprite DisableSprite;
        public UISprite EnableSprite;
        public UIButton Button;
        public UIObjSkillLearnList SkillLearnList;
        public BaseSkillPage[] LearnPages;
        public PashanInfoPage PashanInfoPage;
        
        private int _skillID;

        public void RefreshLearnBtn(int skillID)
        {
            _skillID = skillID;

            // Closing first means a new selection never leaves the previous skill's popups open.
            for (int i = 0; i < LearnPages.Length; i++)
            {
                if (LearnPages[i] != null)
                {
                    LearnPages[i].TurnOff();
                }
            }

            if (PashanInfoPage != null) {
                PashanInfoPage.PageTurnOff ();
            }
            
            SkillShowInfo.ShowState state = SkillShowInfo.GetShowState(skillID);
            switch (state)
            {
                case SkillShowInfo.ShowState.new_nonLearnable:
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.new_Learnable:
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.nonLearnable:
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.Learnable:
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.lvUp_nonLearnable:
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.lvUp_Learnable:
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.deri_nonLearnable:
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.deri_Learnable:
                     _btnLearnable(true);
                    break;
                // At max level the button disappears: both sprites are hidden, there is no tween
                // target and the handler is removed.
                case SkillShowInfo.ShowState.allMAX:
                    EnableSprite.gameObject.SetActive(false);
                    DisableSprite.gameObject.SetActive(false);
                    Button.tweenTarget = null;
                    EventDelegate.Remove(Button.onClick, OnBtnPressed);
                    Button.gameObject.SetActive(false);
                    break;
                // These states keep the button visible with the disabled sprite and no click
                // handler.
                case SkillShowInfo.ShowState.notInShowList:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.neverLearnable:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.preLearnedTag:
                    _btnLearnable(false);
                    break;
                // An unknown state is only logged; the button keeps whatever look and handler it
                // had before.
                default:
                    Debug.LogError("[UIObjSkillInfo.RefreshInfo] SkillID : " + skillID + ", unknow ShowState");
                    break;
            }
        }

        public void OnBtnPressed() 
        {
            for (int i = 0; i < LearnPages.Length; i++)
            {
                if (LearnPages[i] != null)
                {
                    if (LearnPages[i].CheckNeedDisplay(_skillID))
                    {
                        LearnPages[i].TurnOn(_skillID);
                    }
                    else
                    {
                        LearnPages[i].TurnOff();
                    }
                }
            }

            if (PashanInfoPage != null) {
                // GetPashanSkills must return at least one id here, because its first entry is the
                // page's starting id. The clicked id is passed separately as the original.
                if (PashanInfoPage.CheckNeedDisplay(_skillID)) {
                    PashanInfoPage.setOriSkillID(_skillID);
                    PashanInfoPage.TurnOn ((int)BasePlayerInfoMediator<SkillMediator>.Instance.GetPashanSkills(_skillID)[0]);
                } else {
                    PashanInfoPage.PageTurnOff();
                }
            }
            
            if (SkillLearnList != null)
            {
                SkillLearnList.SelectedSkillID = _skillID;
            }
        }

        /// <summary>
        /// Enabled means the enabled sprite is the press target and the handler is added. Disabled
        /// means the disabled sprite shows and the handler is removed. The button object is made
        /// active either way, which undoes the allMAX hide.
        /// </summary>
        private void _btnLearnable(bool learnable)
        {
            EnableSprite.gameObject.SetActive(learnable);
            DisableSprite.gameObject.SetActive(!learnable);
            
            if (learnable)
            {
                Button.tweenTarget = EnableSprite.gameObject;
                EventDelegate.Add(Button.onClick, OnBtnPressed);
            }
            else
            {
                Button.tweenTarget = DisableSprite.gameObject;
                EventDelegate.Remove(Button.onClick, OnBtnPressed);
            }
            
            Button.gameObject.SetActive(true);
        }
    }
}
