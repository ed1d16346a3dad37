/*
 * Shows a login confirmation dialog whose two button controllers report back through this page.
 * TurnOn subscribes _btnResult to both controllers' callbacks and TurnOff removes it; _refreshInfo
 * fills the title and message and calls each controller's Refresh. A press reaches _btnResult with
 * true from OK or false from cancel, which forwards it to BtnResult and then turns the page off.
 */
using UnityEngine;
using System;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework;
using OBDATEC.Protocol.EntityBase;
using OBDATEC.Protocol;
using LitJson;
using OBDATEC.Common;

namespace OBDATEC
{
    public class LoginCheckPage : BaseEventPage
    {
        public UILabel Title;

        public UILabel Info;

        public LoginOKBtnController LoginOKBtnController;
        public LoginCancelBtnController LoginCancelBtnController;

        public Action<bool> BtnResult = (a) => { };

        public override void TurnOn()
        {
            base.TurnOn();

            if (EventTitle != null)
            {
                EventTitle.text = Localization.Get("529");
            }

            this.LoginOKBtnController.OKBtnResult += _btnResult;
            this.LoginCancelBtnController.CancelBtnResult += _btnResult;
        }

        public override void TurnOff()
        {
            base.TurnOff();

            this.LoginOKBtnController.OKBtnResult -= _btnResult;
            this.LoginCancelBtnController.CancelBtnResult -= _btnResult;
        }


        protected override void _refreshInfo()
        {
            base._refreshInfo();

            Title.text = Localization.Get("529");
            Info.text = Localization.Get("530");

            this.LoginOKBtnController.Refresh();
            this.LoginCancelBtnController.Refresh();
        }


        protected void _btnResult(bool loginFlag)
        {
            // BtnResult fires before TurnOff, so listeners see the result while the handlers are
            // still subscribed.
            BtnResult(loginFlag);
            TurnOff();
        }

        void Awake()
        {
            BtnResult = (a) => { };
        }
    }
}
