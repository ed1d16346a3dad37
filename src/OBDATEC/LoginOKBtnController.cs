/*
 * Drives the login dialog's OK button: Refresh shows the enabled sprite, makes it the tween
 * target, sets the label from key "717" and adds OnBtnPressed to the click list; a press reports
 * true through OKBtnResult.
 */
using UnityEngine;

namespace OBDATEC
{
    public class LoginOKBtnController : MonoBehaviour
    {
        public UISprite EnableSprite;

        public UIButton Button;

        public UILabel Label;

        public System.Action<bool> OKBtnResult = (a) => { };

        public void Refresh()
        {
            EnableSprite.gameObject.SetActive(true);
            Button.tweenTarget = EnableSprite.gameObject;
            Label.text = Localization.Get("717");
            EventDelegate.Add(Button.onClick, OnBtnPressed);
        }

        public void OnBtnPressed()
        {
            _okBtnResult(true);
        }

        protected void _okBtnResult(bool loginFlag)
        {
            OKBtnResult(loginFlag);
        }

        void Awake()
        {
            OKBtnResult = (a) => { };
        }
    }
}
