/*
 * A skill cell: Init takes a boxed int skill ID and fills its name, level text, icon and status
 * tabs from the skill tables and SkillShowInfo. Both tabs are hidden first. The show state then
 * turns on the new tab, the state tab with a localized text, both, or neither. Clicking the icon
 * only notifies the mediator; clicking the cell also selects the skill in the enclosing
 * SkillCellSelectController.
 */
using System;
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
    public class SkillCellBehavior : InfiniteItemBehavior
    {		
		public UISprite IconSprite;
		
		public UILabel LVLabel;

		public UISprite NewTab;

		public UISprite StateTab;

        public UILabel StateLable;

        public TweenAlpha ToggleAlpha;
		
		public UISprite Icon;
		
		public UISprite Rim;

		public UILabel Label;

        private int _skillID;

        private bool _showSkillsTab = true;

        public int SkillID { get { return this._skillID; } }

        /// <summary>
        /// Acts only when the value changes, then sets both tabs' active state to it, overriding
        /// what Init chose.
        /// </summary>
        public bool ShowSkillsTab
        {
            get { return this._showSkillsTab; }
            set
            {
                if (this._showSkillsTab != value)
                {
                    this._showSkillsTab = value;

                    if (this.NewTab != null)
                    {
                        this.NewTab.gameObject.SetActive(this._showSkillsTab);
                    }

                    if (this.StateTab != null)
                    {
                        this.StateTab.gameObject.SetActive(this._showSkillsTab);
                    }
                }
            }
        }

        public override void Init(object data)
		{
			// data must be a boxed int; any other type throws InvalidCastException here.
			this._skillID = (int)data;

			this.Label.text = Localization.Get("N" + this._skillID);

            // Derivation skills show a fixed localized suffix instead of a numeric level.
            if (SkillShowInfo.IsDerivation(this._skillID))
            {
                this.LVLabel.text = Localization.Get("281") + Localization.Get("695");
            }
            else
            {
                this.LVLabel.text = Localization.Get("281") + BaseData<int, SkillMainData>.Data[this._skillID].Level;
            }

            // Reset to hidden so that states with nothing to show, or an earlier Init on this
            // cell, leave no tab visible.
            if (NewTab != null)
            {
                NewTab.gameObject.SetActive(false);
            }

            if (StateTab != null)
            {
                StateTab.gameObject.SetActive(false);

                // StateLable must be assigned whenever StateTab is, since it is written only under
                // that check.
                StateLable.text = String.Empty;
            }

            if (BaseData<int, SkillMainData>.Data.ContainsKey(this.SkillID))
            {
                // The icon key is the GroupID as a string. The sprite changes only if that key is
                // in Icontable and Icon is set; otherwise the previous sprite stays.
                string iconKey = BaseData<int, SkillMainData>.Data[this.SkillID].GroupID.ToString();

                if (BaseData<string, Icontable>.Data.ContainsKey(iconKey) &&
                    Icon != null)
                {
                    Icon.spriteName = BaseData<string, Icontable>.Data[iconKey].IconID;
                }
            }

            // Example: lvUp_Learnable shows only the state tab, with the text keyed 425, while
            // new_Learnable shows both tabs. States with an empty case keep both tabs hidden.
            switch (SkillShowInfo.GetShowState(this._skillID))
			{
				case SkillShowInfo.ShowState.new_nonLearnable:
					if (NewTab != null)
					{
						NewTab.gameObject.SetActive(true);
					}

					break;
				case SkillShowInfo.ShowState.new_Learnable:
					if (NewTab != null)
					{
						NewTab.gameObject.SetActive(true);
					}
					
					if (StateTab != null)
					{
						StateTab.gameObject.SetActive(true);
						
						StateLable.text = Localization.Get("423");
					}

					break;
				case SkillShowInfo.ShowState.nonLearnable:
					break;
				case SkillShowInfo.ShowState.Learnable:

                    if (StateTab != null)
					{
						StateTab.gameObject.SetActive(true);
						StateLable.text = Localization.Get("423"); 
					}
					break;
				case SkillShowInfo.ShowState.lvUp_nonLearnable:
					break;
				case SkillShowInfo.ShowState.lvUp_Learnable:

                    if (StateTab != null)
					{
						StateTab.gameObject.SetActive(true);
						StateLable.text = Localization.Get("425"); 
					}
					break;
				case SkillShowInfo.ShowState.deri_nonLearnable:
					break;
				case SkillShowInfo.ShowState.deri_Learnable:

                    if (StateTab != null)
					{
						StateTab.gameObject.SetActive(true);
						StateLable.text = Localization.Get("424"); 
					}
					break;
                case SkillShowInfo.ShowState.allMAX:
					break;
				case SkillShowInfo.ShowState.notInShowList:
					break;
                case SkillShowInfo.ShowState.neverLearnable:
                    break;
                case SkillShowInfo.ShowState.preLearnedTag:
                    break;
                default:
					break;
			}
		}

		public void OnSpriteClicked()
		{
			BasePlayerInfoMediator<SkillMediator>.Instance.OnSkillCellSpriteClicked.Invoke(this._skillID);
		}

        /// <summary>
        /// Unlike OnSpriteClicked, this also selects the skill in the parent controller and shows
        /// ToggleAlpha when a controller is found.
        /// </summary>
        public void OnCellClicked()
        {
            BasePlayerInfoMediator<SkillMediator>.Instance.OnSkillCellClicked.Invoke(this._skillID);

            SkillCellSelectController controller = this.gameObject.GetComponentInParent<SkillCellSelectController>();

            if (controller != null)
            {
                controller.SetSelect(this._skillID);

                if (ToggleAlpha != null)
                {
                    ToggleAlpha.gameObject.SetActive(true);
                }
            }
        }
    }
}
