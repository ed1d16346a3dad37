/*
 * Tutorial page that plays the prologue: turning it on hides the tutorial UI and the skip button,
 * points the skip button's OnSkip at _onFinish and loads the Prologue prefab asynchronously. When
 * the prefab arrives, its PrologueController's OnFinished is also pointed at _onFinish. _onFinish
 * destroys the prologue and raises PageFinish so the owning step can advance.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Framework;
using OBDATEC.Protocol;
using LitJson;

namespace OBDATEC
{
	public class EventSkipPage : BaseEventPage
	{
		public EventSkipBtnController EventSkipBtnController;

		private bool _uiactiveFlag = false;

		public int DramaID = 91200000;
		private PrologueController _prologueController;

		public override void TurnOn()
		{
			base.TurnOn();
			_uiactiveFlag = true;
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UserInputManager.UIEnum.UI_Tutorial, false, "EventSkipPage.TurnOn");

			if(EventSkipBtnController != null)
				EventSkipBtnController.gameObject.SetActive(false);

			_onEventSkip();
		}

		public override void TurnOff()
		{
			base.TurnOff();
			if(_uiactiveFlag)
			{
				_uiactiveFlag = false;
			}
		}

		protected override void _refreshInfo()
		{
			base._refreshInfo();
			EventSkipBtnController.Refresh();
		}

		private void OnEnable()
		{
			Transform skipButton = gameObject.GetComponent<Transform>().Find("Skipbutton");
			// OnEnable overwrites the inspector value with the component on the child named
			// "Skipbutton"; if that child is missing this throws, and if it lacks the component
			// _onEventSkip throws later.
			EventSkipBtnController = skipButton.GetComponent<EventSkipBtnController>();
		}

		private void _onEventSkip()
		{
			// Wiring skip before the prologue loads lets a skip end the page even if the prefab
			// never arrives.
			EventSkipBtnController.OnSkip =  _onFinish;
			_onProloguePlaying();
		}

		private void _onProloguePlaying()
		{
			Singleton<EventRegister>.Instance.TriggerTitle(false);

			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UserInputManager.UIEnum.UI_Tutorial, false, "EventSkipPage._onProloguePlaying");

			StartCoroutine(
			               Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, _PrologueCallback, 
			                                                                       "ResourcesAB/Tutorial/Prologue", "UI Root", true)
			               ); 
			                                                                     
		}

		private void _PrologueCallback(GameObject downloadedGameObject, List<object> paraObj)
		{
			// A failed load or a prefab without PrologueController leaves _prologueController
			// null, so only the skip button can finish the page.
			if(downloadedGameObject != null)
			{
				_prologueController = downloadedGameObject.GetComponent<PrologueController>();
				if(_prologueController != null)
				{
					// register trigger of finish
					_prologueController.OnFinished = _onFinish;
				}
			}
		}

		private void _onDisplayStandPainting()
		{
			Singleton<EventRegister>.Instance.TriggerTitle(false);
			
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UserInputManager.UIEnum.UI_Tutorial, false, "EventSkipPage._onDisplayStandPainting");

			DramaManager.DelayTurnOffTime = 0.01f;
			DramaManager.Instance.SetGroup(DramaID, _onFinish, true );
		}

		private void _onFinish()
		{
			// Null when the prologue never loaded, in which case only PageFinish runs.
			if(_prologueController != null)
				Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_prologueController.gameObject, false);
			PageFinish();
		}

	}
}
