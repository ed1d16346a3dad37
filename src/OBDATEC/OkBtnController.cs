/*
 * OK button of the confirm and Pashan pages. The three refresh methods read a skill's show state,
 * store the id a press should act on (adding one for level-up states) and record whether that id
 * is learnable. A press opens CheckPage for a learnable id or FailPage otherwise, then closes
 * every page in LearnPages. RefreshPashan reuses the original id kept by the two-argument Refresh,
 * so that call must come first.
 */
using UnityEngine;

namespace OBDATEC
{
    using Common;

    public class OkBtnController : MonoBehaviour
    {
        public UISprite DisableSprite;
        public UISprite EnableSprite;
        public UIButton Button;
        public UILabel Label;
        public BaseSkillPage[] LearnPages;
        public FailPage FailPage;
        public CheckPage CheckPage;
        
        /// <summary>
        /// Id passed to CheckPage or FailPage on press; for level-up states it is one above the
        /// refreshed id.
        /// </summary>
        private int _skillID;
        /// <summary>
        /// State source for RefreshPashan; only Refresh(skillID, oriSkillID) sets it.
        /// </summary>
        private int _oriSkillID;
        /// <summary>
        /// Only _btnLearnable sets this; it decides which page a press opens.
        /// </summary>
        private bool _learnable;
        
        /// <summary>
        /// Takes the state from skillID itself. Example: 1203 in lvUp_Learnable stores 1204 as
        /// learnable, while 1203 in new_nonLearnable stores 1203 as not learnable. ConfirmInfoPage
        /// passes its unmapped id here, so this +1 yields the same id the page shows.
        /// </summary>
        public void Refresh(int skillID)
        {
            _skillID = skillID;
            
            Label.text = Localization.Get("407");
            
            SkillShowInfo.ShowState state = SkillShowInfo.GetShowState(_skillID);
            switch (state)
            {
                // Learnable is true only for the four *_Learnable states; every other state,
                // including allMAX and unknown states, gives false.
                case SkillShowInfo.ShowState.new_nonLearnable:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.new_Learnable:
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.nonLearnable:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.Learnable:
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.lvUp_nonLearnable:
                    _skillID = skillID + 1;
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.lvUp_Learnable:
                    _skillID = skillID + 1;
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.deri_nonLearnable:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.deri_Learnable:
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.allMAX:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.notInShowList:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.neverLearnable:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.preLearnedTag:
                    _btnLearnable(false);
                    break;
                default:
                    _btnLearnable(false);
                    break;
            }
        }
        
        /// <summary>
        /// The state comes from oriSkillID, but the id kept (and bumped for level-up) is skillID.
        /// Example: skillID 2301 with an original in lvUp_Learnable stores 2302 as learnable.
        /// </summary>
        public void Refresh(int skillID,int oriSkillID)
        {
            _skillID = skillID;
            _oriSkillID = oriSkillID;
            
            Label.text = Localization.Get("407");
            
            SkillShowInfo.ShowState state = SkillShowInfo.GetShowState(oriSkillID);
            switch (state)
            {
                case SkillShowInfo.ShowState.new_nonLearnable:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.new_Learnable:
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.nonLearnable:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.Learnable:
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.lvUp_nonLearnable:
                    _skillID = skillID + 1;
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.lvUp_Learnable:
                    _skillID = skillID + 1;
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.deri_nonLearnable:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.deri_Learnable:
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.allMAX:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.notInShowList:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.neverLearnable:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.preLearnedTag:
                    _btnLearnable(false);
                    break;
                default:
                    _btnLearnable(false);
                    break;
            }
        }
        
        /// <summary>
        /// Used when a Pashan cell is selected. The state comes from the stored original id and
        /// only skillID changes, so switching cells keeps the learnable result while moving the
        /// target id.
        /// </summary>
        public void RefreshPashan(int skillID)
        {
            _skillID = skillID;
            
            Label.text = Localization.Get("407");
            
            SkillShowInfo.ShowState state = SkillShowInfo.GetShowState(_oriSkillID);
            switch (state)
            {
                case SkillShowInfo.ShowState.new_nonLearnable:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.new_Learnable:
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.nonLearnable:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.Learnable:
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.lvUp_nonLearnable:
                    _skillID = skillID + 1;
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.lvUp_Learnable:
                    _skillID = skillID + 1;
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.deri_nonLearnable:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.deri_Learnable:
                    _btnLearnable(true);
                    break;
                case SkillShowInfo.ShowState.allMAX:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.notInShowList:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.neverLearnable:
                    _btnLearnable(false);
                    break;
                case SkillShowInfo.ShowState.preLearnedTag:
                    _btnLearnable(false);
                    break;
                default:
                    _btnLearnable(false);
                    break;
            }
        }

        /// <summary>
        /// A press always reaches here once the button is armed, because _btnLearnable keeps the
        /// handler in both cases.
        /// </summary>
        public void OnBtnPressed()
        {
            if (_learnable)
            {
                // Derivation skills and other skills take the same path to CheckPage.
                if (SkillShowInfo.IsDerivation(_skillID))
                {
                    if (CheckPage != null) {
                        CheckPage.TurnOn(_skillID);
                    }
                }
                else
                {
                    if (CheckPage != null) {
                        CheckPage.TurnOn(_skillID);
                    }
                }
            }
            else
            {
                if (FailPage != null) {
                    FailPage.TurnOn(_skillID);
                }
            }
            
            // The result page is opened before the LearnPages are closed.
            for (int i = 0; i < LearnPages.Length; i++)
            {
                if (LearnPages[i] != null)
                {
                    LearnPages[i].TurnOff();
                }
            }
        }

        /// <summary>
        /// Both branches keep the enabled sprite as the press target and keep the handler, so a
        /// non-learnable button still reacts to presses. Only the visible sprite and _learnable
        /// differ.
        /// </summary>
        void _btnLearnable(bool learnable)
        {
            EnableSprite.gameObject.SetActive(learnable);
            DisableSprite.gameObject.SetActive(!learnable);
            
            if (learnable)
            {
                Button.tweenTarget = EnableSprite.gameObject;
                EventDelegate.Add(Button.onClick, OnBtnPressed);
                _learnable = true;
            }
            else
            {
                Button.tweenTarget = EnableSprite.gameObject;
                EventDelegate.Add(Button.onClick, OnBtnPressed);
                _learnable = false;
            }
        }
    }
}
