/*
 * Shows details of the item currently selected in MainUIMediator, and opens the SubAvatarEquipPage
 * group on request.
 */
namespace OBDATEC
{
    public class UISubAvatarPosRight : OBDATEC.UIObject
    {
        #region Variables

        [UnityEngine.SerializeField]
        private OBDATEC.SubAvatarItemInfo _subAvatarItemInfo;

        #endregion

        /// <summary>
        /// 初始化道具信息
        /// </summary>
        public void Init()
        {
            if(this._subAvatarItemInfo == null)
            {
                // A serialized reference takes priority; otherwise the component on this
                // GameObject is used.
                this._subAvatarItemInfo = this.GetComponent<OBDATEC.SubAvatarItemInfo>();
            }

            this._subAvatarItemInfo.TurnOn(BasePlayerInfoMediator<MainUIMediator>.Instance.SelectItem);
        }

        public void OnClickSubButton()
        {
            // The current manager is stored in the mediator before the group changes.
            OBDATEC.BasePlayerInfoMediator<OBDATEC.MainUIMediator>.Instance.GroupManager = this.Manager;
            this.Manager.Change("SubAvatarEquipPage");
        }

        protected override void OnTurnOn()
        {
            this.Init();

            base.OnTurnOn();
        }
    }
}
