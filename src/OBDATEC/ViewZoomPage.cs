/*
 * Runs a guided camera-zoom step. TurnOn hides the main UI, shows the localized title and starts
 * drama group DramaID with _stepInfo as its callback. _stepInfo opens a step window whose confirm
 * runs _onViewZoomTask, which turns on the blocking panel and glow, subscribes _onUpdateZoom to
 * camera zoom events and shows the UIZoomOUT hint. _onUpdateZoom then needs the zoom total to
 * reach +7 and afterwards -7, switching the hints, and the zoom event after that unsubscribes and
 * finishes the page.
 */
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
	public class ViewZoomPage : BaseEventPage
	{
		public int DramaID=91200030;
		public string EventTitleID="90000508-1";
		public string WindowTextID="90000508-2";
		public UISprite UIZoomIN;
		public UISprite UIZoomOUT;
		
		PanelBlocking _panelBlocking;
		UISprite glowSprite;
		float _zoomTotal;
        bool _uiactiveFlag;
		int  _stepState;
		
		public override void TurnOn ()
		{
			base.TurnOn ();
			
			if (EventTitle!=null) 
			{
				// GetComponentInParent starts at the label's own object, so this activates the
				// label's direct parent.
				EventTitle.gameObject.GetComponentInParent<Transform>().parent.gameObject.SetActive(true);
				EventTitle.text=Localization.Get(EventTitleID);
			}	
			
			_panelBlocking=gameObject.GetComponent<PanelBlocking>();
			if (_panelBlocking!=null)
			{
				_panelBlocking.SetUpPanels();
				_panelBlocking.SetPanelActive(false);
			}
			
			glowSprite=gameObject.transform.FindChild("glow_Sprite").GetComponent<UISprite>();
			if (glowSprite!=null)
			{
				glowSprite.gameObject.SetActive(false);
			}
			
			_uiactiveFlag = true;
			
			_zoomTotal=0;
			_stepState=0;
			
			UIZoomIN.gameObject.SetActive(false);
			UIZoomOUT.gameObject.SetActive(false);
			
			// Type 0 with false is the signal BattleChatList's visibility handler uses to hide the
			// chat window.
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable (0, false, "ViewZoomPage.TurnOn");
			
			_onDisplayStandPainting();
			
		}

		public override void TurnOff ()
		{
			base.TurnOff ();
			
			if (_panelBlocking!=null)
			{
				_panelBlocking.SetPanelActive(false);
			}
			
			if (glowSprite!=null)
			{
				glowSprite.gameObject.SetActive(false);
			}
			
			UIZoomIN.gameObject.SetActive(false);
			UIZoomOUT.gameObject.SetActive(false);
			
			if(_uiactiveFlag)
			{
			  _uiactiveFlag = false;
			}
			
		}

		protected override void _refreshInfo ()
		{
			base._refreshInfo ();
		}
		
		void OnDestroy()
		{
			// Removes the zoom handler in case the page is destroyed while the zoom step is still
			// subscribed.
			Singleton<UserInputManager>.Instance.CameraMediator.RemoveZoomEvent (_onUpdateZoom);
		}
		
		void _onUpdateZoom(float zoom)
		{
			// Step 0 waits for the running total to reach +7 and step 1 for -7, and each clamps
			// the opposite side at 7, so moving the wrong way costs at most 7. Example: in step 0,
			// events of -10 then +14 take the total to -7 and then +7, advancing to step 1 with
			// the total reset to 0.
			if (_stepState==0)
			{
				_zoomTotal+=zoom;
				
				if (_zoomTotal<=-7f)
				{
					_zoomTotal=-7f;
				}
				
				if (_zoomTotal>=7f)
				{
					_zoomTotal=0;
					_stepState++;
					
					UIZoomIN.gameObject.SetActive(true);
					UIZoomOUT.gameObject.SetActive(false);
				}
			}
			else if (_stepState==1)
			{
				_zoomTotal+=zoom;
				
				if (_zoomTotal>=7f)
				{
					_zoomTotal=7f;
				}

				if (_zoomTotal<=-7f)
				{
					_zoomTotal=0;
					_stepState++;
					
					UIZoomIN.gameObject.SetActive(false);
					UIZoomOUT.gameObject.SetActive(true);
				}
			}
			else if (_stepState>=2)
			{
				Singleton<UserInputManager>.Instance.CameraMediator.RemoveZoomEvent (_onUpdateZoom);
				
				UIZoomIN.gameObject.SetActive(false);
				UIZoomOUT.gameObject.SetActive(false);
				
				_onFinish();
			}
		}		
		
		void _onViewZoomTask()
		{
			if (_panelBlocking!=null)
			{
				_panelBlocking.SetPanelActive(true);
			}
		
			if (glowSprite!=null)
			{
				glowSprite.gameObject.SetActive(true);
			}
			
			Singleton<EventRegister>.Instance.TriggerTitle(true);
			
			Singleton<UserInputManager>.Instance.CameraMediator.AddZoomEvent (_onUpdateZoom);

            // Starts the counters from zero for this subscription, whatever they held before.
            _zoomTotal = 0;
            _stepState = 0;
            
			UIZoomIN.gameObject.SetActive(false);
			UIZoomOUT.gameObject.SetActive(true);
			
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable (0, false, "ViewZoomPage._onViewZoomTask");
		}
		
		void _onDisplayStandPainting()
		{
			if (_panelBlocking!=null)
			{
				_panelBlocking.SetPanelActive(false);
			}
		
			if (glowSprite!=null)
			{
				glowSprite.gameObject.SetActive(false);
			}
			
			Singleton<EventRegister>.Instance.TriggerTitle(false);
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable (0, false, "ViewZoomPage._onDisplayStandPainting");
			DramaManager.DelayTurnOffTime=0.01f;
			DramaManager.Instance.SetGroup (DramaID, _stepInfo, true);
		}
		void _stepInfo()
		{
			UIStepInfo.Instance.Show(Localization.Get(WindowTextID), Localization.Get("188"),_onViewZoomTask);
		}
        void _onFinish()
        {
            PageFinish();
        }
	}
}
