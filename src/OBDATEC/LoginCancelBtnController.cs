/*
 * Drives the login dialog's cancel button: Refresh shows the enabled sprite, makes it the tween
 * target, sets the label from key "718" and adds OnBtnPressed to the click list; a press reports
 * false through CancelBtnResult.
 */
using UnityEngine;

namespace OBDATEC
{
    public class LoginCancelBtnController : MonoBehaviour
    {
        public UISprite EnableSprite;

        public UIButton Button;

        public UILabel Label;

        public System.Action<bool> CancelBtnResult = (a) => { };

        public void Refresh()
        {
            EnableSprite.gameObject.SetActive(true);
            Button.tweenTarget = EnableSprite.gameObject;
            Label.text = Localization.Get("718");
            EventDelegate.Add(Button.onClick, OnBtnPressed);
        }

        public void OnBtnPressed()
        {
            _cancelBtnResult(false);
        }

        protected void _cancelBtnResult(bool loginFlag)
        {
            CancelBtnResult(loginFlag);
        }

        void Awake()
        {
            CancelBtnResult = (a) => { };
        }
    }
}
