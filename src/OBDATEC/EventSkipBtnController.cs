/*
 * Exposes a skip button: Refresh shows its sprite, sets its localized label and hooks its click,
 * and a press hides the tutorial UI before calling OnSkip.
 */
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
	public class EventSkipBtnController : MonoBehaviour  
	{
		public UISprite EnableSprite;
		public UIButton Button;
		public UILabel Label;
		public System.Action OnSkip = ()=>{};

		public void Refresh()
		{
			EnableSprite.gameObject.SetActive(true);
			Button.tweenTarget = EnableSprite.gameObject;
			
			Label.text = Localization.Get( "550" );
			EventDelegate.Add( Button.onClick, OnBtnPressed );
		}

		public void OnBtnPressed()
		{
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UserInputManager.UIEnum.UI_Tutorial, false, "EventSkipBtnController.OnBtnPressed");

			OnSkip();
		}

		private void Awake()
		{
			// Any OnSkip handler set before Awake is discarded here.
			OnSkip = ()=>{};
		}
		
	}
}
