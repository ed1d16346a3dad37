/*
 * Sets up a cancel button whose press reports false to CancelBtnResult subscribers.
 */
using System;
using UnityEngine;

namespace OBDATEC
{
    public class EventCancelBtnController : MonoBehaviour
    {
        public UISprite EnableSprite;
        public UIButton Button;
        public UILabel Label;
        public Action<bool> CancelBtnResult = delegate { };

        public void Refresh()
        {
            EnableSprite.gameObject.SetActive(true);
            Button.tweenTarget = EnableSprite.gameObject;
            Label.text = Localization.Get("408");
            
            // Refresh must run before presses reach OnBtnPressed, because this is where the click
            // handler is attached.
            EventDelegate.Add(Button.onClick, OnBtnPressed);
        }

        public void OnBtnPressed()
        {
            _cancelBtnResult(false);
        }

        protected void _cancelBtnResult(bool checkFlag)
        {
            CancelBtnResult(checkFlag);
        }

        private void Awake()
        {
            // Resets to an empty delegate, so invoking it with no subscribers does nothing.
            CancelBtnResult = delegate {  };
        }
    }
}
