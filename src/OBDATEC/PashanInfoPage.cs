/*
 * Detail panel for one skill in a derived-skill list. The original skill ID must be set with
 * setOriSkillID before PageTurnOn. PageTurnOn opens the base page for that ID, subscribes
 * RefreshInfo to OnPashanCellClicked and refreshes. Each refresh passes the shown skill to the
 * requirement, button, experience and list controllers; the OK button and the list also get the
 * original ID. PageTurnOff closes the page and removes the subscription.
 */
using UnityEngine;

namespace OBDATEC
{
    public class PashanInfoPage : BaseSkillPage
    {
        #region config

        public OkBtnController OkBtnController;
        public CancelBtnController CancelBtnController;
        public SkillNeedController RequestController;
        public SkillExpRequest ExpRequest;
        public PashanListController PashanListController;
        public UILabel PashNameLabel;
        public GameObject BackGround;
		/// <summary>
		/// The skill whose derived list is shown; clicking a cell changes the skill on display but
		/// not this value.
		/// </summary>
		private int _oriSkillID;
        #endregion

		public void setOriSkillID(int oriSkillID)
		{
			_oriSkillID = oriSkillID;
		}

        public void PageTurnOn()
        {
			TurnOn(_oriSkillID);
            SetEvents(true);
            RefreshInfo(_oriSkillID);
        }

        public void PageTurnOff()
        {
            TurnOff();
            SetEvents(false);
        }

        /// <summary>
        /// Only the two deri_ states display; every other state, listed or not, returns false.
        /// </summary>
        public override bool CheckNeedDisplay(int skillID)
        {
            SkillShowInfo.ShowState showState = SkillShowInfo.GetShowState(skillID);
            switch (showState)
            {
                // 常规处理
                case SkillShowInfo.ShowState.new_nonLearnable:
                case SkillShowInfo.ShowState.new_Learnable:
                case SkillShowInfo.ShowState.nonLearnable:
                case SkillShowInfo.ShowState.Learnable:
                case SkillShowInfo.ShowState.lvUp_nonLearnable:
                case SkillShowInfo.ShowState.lvUp_Learnable:
                    return false;

                // 通过PashanList.htm读入
                case SkillShowInfo.ShowState.deri_nonLearnable:
                case SkillShowInfo.ShowState.deri_Learnable:
                    return true;

                // 无技能或者已满级的显示部件不需要显示
                case SkillShowInfo.ShowState.allMAX:
                case SkillShowInfo.ShowState.notInShowList:
                case SkillShowInfo.ShowState.neverLearnable:
                case SkillShowInfo.ShowState.preLearnedTag:
                    return false;
            }
            return false;
        }

        protected override void RefreshInfo(int skillID)
        {
            base.RefreshInfo(skillID);
            RequestController.Refresh(skillID);
            OkBtnController.Refresh(skillID, _oriSkillID);
            CancelBtnController.Refresh(skillID);
            ExpRequest.Refresh(skillID);
            PashanListController.Refresh(skillID, _oriSkillID);
            // The name label uses the localization key "N" followed by the skill ID.
            PashNameLabel.text = Localization.Get("N" + skillID);
        }

        #region cpp

        /// <summary>
        /// PageTurnOn and PageTurnOff must be called in pairs; a second PageTurnOn without a
        /// PageTurnOff adds the handler twice.
        /// </summary>
        private void SetEvents(bool isConnect)
        {
            if (isConnect)
            {
                BasePlayerInfoMediator<SkillMediator>.Instance.OnPashanCellClicked += RefreshInfo;
            }
            else
            {
                BasePlayerInfoMediator<SkillMediator>.Instance.OnPashanCellClicked -= RefreshInfo;
            }
        }

        #endregion
    }
}
