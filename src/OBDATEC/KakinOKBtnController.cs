/*
 * Drives an OK button that shows either an enabled or a disabled sprite and label pair and reports
 * presses through OKBtnResult. Start fills any reference left unset by looking up fixed child
 * names and the UIButton on the same object, so Refresh, which dereferences all of them, needs
 * them resolved first. A click goes from the button's onClick list through OnBtnPressed to
 * _okBtnResult, which invokes OKBtnResult with true.
 */
using System;
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
    public class KakinOKBtnController : MonoBehaviour
    {
        public UISprite EnableSprite = null;
        public UISprite DisableSprite = null;

        public UIButton Button = null;

        public UILabel EnableLabel = null;

        public UILabel DisableLabel = null;

        /// <summary>
        /// Starts as an empty delegate so Invoke has a target with no subscribers; Awake resets it,
        /// so handlers must be attached after Awake.
        /// </summary>
        public Action<bool> OKBtnResult = delegate { };

        //变量
        private bool _startFlag = true;

        /// <summary>
        /// With isactive true the enabled sprite and label show and the disabled pair hides; false
        /// does the reverse. Both labels get the same localized text, and the press tween always
        /// targets the enabled sprite.
        /// </summary>
        public void Refresh(bool isactive)
        {
            EnableSprite.gameObject.SetActive(isactive);
            DisableSprite.gameObject.SetActive(!isactive);

            Button.tweenTarget = EnableSprite.gameObject;
            EnableLabel.text = Localization.Get("407");
            EnableLabel.gameObject.SetActive(isactive);
            DisableLabel.text = Localization.Get("407");
            DisableLabel.gameObject.SetActive(!isactive);

            // The click handler ends in OKBtnResult with true, whichever pair is currently shown.
            EventDelegate.Add(Button.onClick, OnBtnPressed);
        }

        public void OnBtnPressed()
        {
            _okBtnResult(true);
        }

        protected void _okBtnResult(bool resultFlag)
        {
            OKBtnResult.Invoke(resultFlag);
        }

        private void Awake()
        {
            OKBtnResult = delegate { };
        }

        private void Start()
        {
            // Guards the lookup so it runs at most once for this instance.
            if (_startFlag)
            {
                _startFlag = false;
                Transform _trans = gameObject.GetComponent<Transform>();
                Transform _tempTrans;
                if (EnableSprite == null)
                {
                    // Transform.Find matches a direct child by name or a slash path; when no child
                    // matches, the field stays null.
                    _tempTrans = _trans.Find("button");
                    if (_tempTrans != null)
                    {
                        EnableSprite = _tempTrans.GetComponent<UISprite>();
                    }
                }

                if (DisableSprite == null)
                {
                    _tempTrans = _trans.Find("disbutton");
                    if (_tempTrans != null)
                    {
                        DisableSprite = _tempTrans.GetComponent<UISprite>();
                    }
                }

                if (Button == null)
                {
                    Button = gameObject.GetComponent<UIButton>();
                }

                if (EnableLabel == null)
                {
                    _tempTrans = _trans.Find("OK");
                    if (_tempTrans != null)
                    {
                        EnableLabel = _tempTrans.GetComponent<UILabel>();
                    }
                }
                
                if (DisableLabel == null)
                {
                    _tempTrans = _trans.Find("disOK");
                    if (_tempTrans != null)
                    {
                        DisableLabel = _tempTrans.GetComponent<UILabel>();
                    }
                }
            }
        }
    }
}
