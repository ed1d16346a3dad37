/*
 * Exposes an OK button that, once Refresh has shown its sprite, set its localized label and hooked
 * its click, reports true through the OKBtnResult callback.
 */
using UnityEngine;

namespace OBDATEC
{
	public class EventOKBtnController : MonoBehaviour
	{
		public UISprite EnableSprite;
		public UIButton Button;
		public UILabel Label;
		public System.Action<bool> OKBtnResult = (bool a)=>{};
		
		public void Refresh()
		{
			EnableSprite.gameObject.SetActive(true);
			Button.tweenTarget = EnableSprite.gameObject;
			
			Label.text = Localization.Get( "407" );
			EventDelegate.Add( Button.onClick, OnBtnPressed );
		}

		public void OnBtnPressed()
		{
			_okBtnResult(true);
		}

		protected void _okBtnResult(bool checkFlag)
		{
			OKBtnResult(checkFlag);
		}

		private void Awake()
		{
			// Awake resets OKBtnResult, so handlers must be assigned after it runs.
			OKBtnResult = (bool a)=>{};
		}
		
	}
}
