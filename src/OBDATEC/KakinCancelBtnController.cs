/*
 * A cancel button that reports false through CancelBtnResult when clicked. Start fills unassigned
 * references from the child "button", the child "Cancel" and its own UIButton. Refresh then shows
 * the sprite, sets the label text and registers the click handler, dereferencing all three without
 * null checks.
 */
using System;
using UnityEngine;

namespace OBDATEC
{
	public class KakinCancelBtnController : MonoBehaviour
	{
		public Action<bool> CancelBtnResult = (a) => { };
		
		public UISprite EnableSprite;
		public UIButton Button;
		public UILabel Label;
		private bool _startFlag = true;

		public void Refresh()
	    {
            EnableSprite.gameObject.SetActive(true);
            Button.tweenTarget = EnableSprite.gameObject;
            Label.text = Localization.Get("408");
            EventDelegate.Add(Button.onClick, OnBtnPressed);
	    }

        public void OnBtnPressed()
        {
            _cancelBtnResult(false);
        }
		
		protected void _cancelBtnResult(bool resultFlag){
			this.CancelBtnResult(resultFlag);
		}
        

		/// <summary>
		/// Awake resets the callback to a no-op, so any handler assigned before Awake runs is
		/// replaced; subscribers must assign it afterwards.
		/// </summary>
		private void Awake()
		{
			CancelBtnResult = (a) => { };
		}

        void Start()
		{
			// The flag makes the reference lookup happen only on the first Start.
			if(_startFlag){
				_startFlag = false;
				
				Transform _transform = gameObject.GetComponent<Transform>();
				
				Transform _childTransform;
				if (EnableSprite == null)
				{
					_childTransform = _transform.Find("button");
					if (_childTransform != null)
					{
						EnableSprite = _childTransform.GetComponent<UISprite>();
					}
				}
	            
				if (Button == null)
				{
					Button = gameObject.GetComponent<UIButton>();
				}
	            
				if (Label == null)
				{
					_childTransform = _transform.Find("Cancel");
					
					if (_childTransform != null)
					{
						Label = _childTransform.GetComponent<UILabel>();
					}
				}
			}
		}
		
	}
}
