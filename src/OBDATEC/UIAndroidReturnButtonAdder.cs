/*
 * Keeps its button registered with UIAndroidReturnButtonController while enabled, so the
 * controller can fire the button's click delegates through ActAll. The record is keyed by the
 * GameObject name, which Awake builds from CurrentCount and which Remove uses on disable.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
using WB.SDK;

namespace OBDATEC
{
    [RequireComponent(typeof (UIButton))]
    public class UIAndroidReturnButtonAdder : MonoBehaviour
    {
        /// <summary>
        /// The delegate joins onClick, so it runs on a tap and on a return press alike.
        /// </summary>
        public void Add(EventDelegate action)
        {
            this._uiButton.onClick.Add(action);
        }

        public void ChangeState()
        {
            // Toggles registration by calling the handlers directly; the component's enabled state
            // stays as it is.
            if ( this._isAdded )
            {
                OnDisable();
            }
            else
            {
                OnEnable();
            }
        }

        // Unity
        #region Private
        public void OnEnable()
        {
            this._isAdded = true;
            UIAndroidReturnButtonController.Instance.Add(new UIStateRecord(this.gameObject.name, ActAll));
        }

        public void OnDisable()
        {
            this._isAdded = false;
            UIAndroidReturnButtonController.Instance.Remove(this.gameObject.name);
        }
        #endregion
        #region Normal variable
        private UIButton _uiButton;
        private bool _isAdded;
        #endregion

        private void Awake()
        {
            this._uiButton = GetComponent<UIButton>();
            // Awake runs before the first OnEnable, so the name is in place before the first
            // registration uses it as the key.
            this.gameObject.name = "UIAndroidAdder" + UIAndroidReturnButtonController.CurrentCount;
        }

        private void ActAll()
        {
            EventDelegate.Execute(this._uiButton.onClick);
        }
    }
}
