/*
 * Footer of the sell popup. Localized captions are set once on start. Each turn-on writes the
 * mediator's total selling price into the value label, so the total matches the selection at the
 * moment the popup opens.
 */
using UnityEngine;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class UISellItemPageBottom : UIObject
    {
        [SerializeField]
        private UIButton _confirmBtn;

        [SerializeField]
        private UIButton _cancelBtn;

        [SerializeField]
        private UILabel _confirmBtnLabel;

        [SerializeField]
        private UILabel _cancelBtnLabel;

        [SerializeField]
        private UILabel _sellingTitle;

        [SerializeField]
        private UILabel _sellingValue;

        public override void OnStart()
        {
            base.OnStart();
            _sellingTitle.text = Localization.Get("964"); // Total

            _confirmBtnLabel.text = Localization.Get("288");
            _cancelBtnLabel.text = Localization.Get("882");
        }

        protected override void OnTurnOn()
        {
            base.OnTurnOn();

            _sellingValue.text = BasePlayerInfoMediator<StoreMediator>.Instance.GetSellingPrice().ToString();
        }
    }
}
