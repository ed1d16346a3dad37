/// <summary>
///  SaviorPage.cs
/// </summary>
using System;

using UnityEngine;
using System.Collections;

using LitJson;

using OBDATEC.ClientPlugin;
using Zenlebex.Framework;
using Zenlebex.Framework.SyncEntityFramework;
using OBDATEC.Common;

namespace OBDATEC
{
	/// <summary>
	/// Savior page.
	/// </summary>
	public class SaviorPage : BaseEventPage
	{
		
		/// <summary>
		/// Drama group played by _onDisplayStandPainting, with _stepInfo passed to DramaManager as
		/// the callback.
		/// </summary>
		public int 					DramaID = 91200090;

		/// <summary>
		/// Keys resolved through Localization.Get: the title and bubble texts in TurnOn, and the
		/// window text in _stepInfo.
		/// </summary>
		public string 				EventTitleID = "90000527-1";
		public string 				WindowTextID = "90000527-2";
		public string 				BubbleTextID01 = "90000527-3";
		public string 				BubbleTextID02 = "90000527-4";
		
		public Vector3					TargetOffset = new Vector3(0,0,0);

		public SkillPage 				SkillPage;
		
		public UISprite				SkillIcon;		
		public UILabel				DialogueBubble02;
		public UILabel				DialogueBubble03;
		public UISprite				GlowSprite01;
		public UISprite				GlowSprite02;

		/// <summary>
		/// Mob ID read in TurnOn from the "TutorialPara" constant's Value05 and compared with each
		/// spawned unit's MobInfo.MobID.
		/// </summary>
		private int 				saviorTaskMobID;
        
		private PanelBlocking 		_panelBlocking;
		
		/// <summary>
		/// Set once the polled mob has been seen alive, so that a later absence counts as the mob
		/// being gone rather than not yet spawned.
		/// </summary>
		private bool 				_saviorTask;
		private bool 				_uiactiveFlag;
		/// <summary>
		/// Set by _onDisplayStandPainting and cleared by _onSaviorTask, so the task setup runs at
		/// most once per stand painting.
		/// </summary>
		private bool				_saviorTaskFlag;

		/// <summary>
		/// Kept so the polling coroutine can be stopped from _onSaviorCheck, _onFinish and
		/// OnDestroy.
		/// </summary>
		private IEnumerator			_saviorCheckRoutine;

		/// <summary>
		/// Finds the widgets, hides them, reads the mob ID and then starts the stand painting. The
		/// widget lookups must come first, because _onDisplayStandPainting toggles those same
		/// widgets.
		/// </summary>
		public override void TurnOn()
		{	
			base.TurnOn ();

			// Find SkillPage
			Transform parent = this.gameObject.GetComponent<Transform>().parent.parent;
			if(parent != null) {
				Transform tParent = parent.Find("Step10");
				Transform trans = tParent.Find("SkillPage");
				var pChildContorl = ((Component)trans).GetComponent<SkillPage>();			
				if(pChildContorl != null){
					SkillPage = pChildContorl;
					
					// Skill buttons are set up only while SkillIconFlag is false.
					if(!SkillPage.SkillIconFlag)
						SkillPage.SetUPSkillBtn();
				}
			}			
			
			if(EventTitle != null)
			{
				// GetComponentInParent<Transform> returns the label's own Transform, so this
				// activates the title label's parent object.
				EventTitle.gameObject.GetComponentInParent<Transform>().parent.gameObject.SetActive(true);
				EventTitle.text= Localization.Get(EventTitleID);
			}
			
			_panelBlocking = gameObject.GetComponent<PanelBlocking>();
			if(_panelBlocking != null)
			{
				_panelBlocking.SetPanelActive(false);
			}

			// Both glow fields are replaced by the children "glow_Sprite_01" and "glow_Sprite_02",
			// overriding any assigned value, and start hidden.
			GlowSprite01 = (gameObject.transform.FindChild("glow_Sprite_01")).GetComponent<UISprite>();
			if(GlowSprite01 != null)
			{
				GlowSprite01.gameObject.SetActive(false);
			}
			
			GlowSprite02 = (gameObject.transform.FindChild("glow_Sprite_02")).GetComponent<UISprite>();
			if(GlowSprite02 != null)
			{
				GlowSprite02.gameObject.SetActive(false);
			}
			
			// Looked up under "DialogueBubble_02/Label" only if not assigned. Visibility is always
			// toggled on the label's parent, the bubble object.
			if (DialogueBubble02 == null )
			{
				Transform helpTransform = this.gameObject.transform.FindChild("DialogueBubble_02");
				if(helpTransform != null)
				{
					helpTransform = helpTransform.FindChild("Label");
					if (helpTransform != null)
					{
						DialogueBubble02 = helpTransform.GetComponent<UILabel>();
					}
				}
			}
			
			if(DialogueBubble02 != null)
			{
				DialogueBubble02.text= Localization.Get(BubbleTextID01);
			}
	
			if(DialogueBubble02 != null)
			{
				DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);
			}
			
			if (DialogueBubble03 == null )
			{
				Transform helpTransform = this.gameObject.transform.FindChild("DialogueBubble_03");
				if(helpTransform != null)
				{
					helpTransform = helpTransform.FindChild("Label");
					if (helpTransform != null)
					{
						DialogueBubble03 = helpTransform.GetComponent<UILabel>();
					}
				}
			}
			
			if(DialogueBubble03 != null)
			{
				DialogueBubble03.text= Localization.Get(BubbleTextID02);
			}
			
			if(DialogueBubble03 != null)
			{
				DialogueBubble03.gameObject.transform.parent.gameObject.SetActive(false);
			}
			
			if(SkillIcon != null)
			{
				SkillIcon.gameObject.SetActive(false);
			}			
			
			saviorTaskMobID = BaseData<string, Constant>.Data["TutorialPara"].Value05;
			
			_saviorTaskFlag = false;
			
			_uiactiveFlag = true;
			// Hides UI group 0. The third argument names the calling method.
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "SaviorPage.TurnOn");
			
			_onDisplayStandPainting();
		}
		
		/// <summary>
		/// Hides every widget and clears _saviorTask. The skill icon is hidden only while
		/// SkillPage.SkillIconFlag is false.
		/// </summary>
		public override void TurnOff()
		{
			base.TurnOff ();
			
			if(_panelBlocking != null)
			{
				_panelBlocking.SetPanelActive(false);
			}		
			
			if(GlowSprite01 != null)
			{
				GlowSprite01.gameObject.SetActive(false);
			}
			
			if(GlowSprite02 != null)
			{
				GlowSprite02.gameObject.SetActive(false);
			}
			
			if(DialogueBubble02 != null)
			{
				DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);
			}
			
			if(DialogueBubble03 != null)
			{
				DialogueBubble03.gameObject.transform.parent.gameObject.SetActive(false);
			}
			
			if(SkillIcon != null && !SkillPage.SkillIconFlag)
			{
				SkillIcon.gameObject.SetActive(false);
			}	
			
			if(_uiactiveFlag)
			{
				_uiactiveFlag = false;
			}

			_saviorTask = false;
		}
		
		protected override void _refreshInfo()
		{
			base._refreshInfo();
		}

		#region Events
        /// <summary>
        /// Stops polling and removes the input handlers. Delegates built anew from the same target
        /// and method compare equal, so they match the ones that were added.
        /// </summary>
        private void OnDestroy()
        {
            if (this._saviorCheckRoutine != null)
                this.StopCoroutine(this._saviorCheckRoutine);
            if (this.SkillPage != null)
            {
                Singleton<UserInputManager>.Instance.UIEvent.RemoveClickSkillSlotEvent(new System.Action<int>(this.SkillPage._onSkillSlot));
                Singleton<UserInputManager>.Instance.UIEvent.RemoveClickCDButtonEvent(new System.Action<int, int, float>(this.SkillPage._onSkillSlotState));
            }
            Singleton<UserInputManager>.Instance.UIEvent.RemoveClickSGButtonEvent(new System.Action(_onFirstSaviorClick));
        }

		
		#region SaviorTask
		
		/// <summary>
		/// Called from the step window's button. It shows the blocking panel, the first glow,
		/// bubble 02 and the skill icon. It disables input groups 5 and 7 and the CDButton, then
		/// sends RPC 12 with arguments 8, [12] and a JSON string. It starts polling and waits for
		/// the SG button click.
		/// </summary>
		private void _onSaviorTask()
		{
			if(_saviorTaskFlag)
			{
				_saviorTaskFlag = false;				
				
				if(_panelBlocking != null)
				{
					_panelBlocking.SetPanelActive(true);					
				}	
				
				if(GlowSprite01 != null)
				{
					GlowSprite01.gameObject.SetActive(true);
				}
				
				if(GlowSprite02 != null)
				{
					GlowSprite02.gameObject.SetActive(false);
				}
				
				if(DialogueBubble02 != null)
				{
					DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(true);
				}
				
				if(DialogueBubble03 != null)
				{
					DialogueBubble03.gameObject.transform.parent.gameObject.SetActive(false);
				}
				
				if(SkillIcon != null)
				{
					SkillIcon.gameObject.SetActive(true);
				}
				
				Singleton<EventRegister>.Instance.TriggerTitle(true);					
				
				Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "SaviorPage._onSaviorTask");
				Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(3, true, "SaviorPage._onSaviorTask");
				Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(4, true, "SaviorPage._onSaviorTask");

				// Disable skill usage.
				Singleton<UserInputManager>.Instance.UIEvent.UIEnable(5, false);
				Singleton<UserInputManager>.Instance.UIEvent.UIEnable(7, false);
				if(((Component)SkillIcon).GetComponent<CDButton>() != null)
				{
					((Component)SkillIcon).GetComponent<CDButton>().SetEnable(false);
				}
				
				Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(8, false, "SaviorPage._onSaviorTask");
				Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(7, false, "SaviorPage._onSaviorTask");
				Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(15, true, "SaviorPage._onSaviorTask");
				Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(6, false, "SaviorPage._onSaviorTask");
				
				// Send RPC.
				var ObjectArray = new [] { (long)12 };
				JsonData json = new JsonData();
				((PlayerInfo)MainPlayerInfoComponent.Current.Info).SendRPC((byte)12, new object[] { 8, ObjectArray, json.ToJson() });
				
				// Polling starts only after the RPC has been sent.
				_saviorCheckRoutine = _onSaviorCheckFade();
				StartCoroutine(_saviorCheckRoutine);
				
				// _onFirstSaviorClick removes itself on its first call, so it handles one click.
				Singleton<UserInputManager>.Instance.UIEvent.AddClickSGButtonEvent(_onFirstSaviorClick);
			}
		}
		#endregion	
		
		/// <summary>
		/// Resets all widgets to hidden and hides the title. It then plays the drama group, moves
		/// the player by TargetOffset and turns the player to face it. Setting _saviorTaskFlag last
		/// arms _onSaviorTask for the window that _stepInfo shows.
		/// </summary>
		private void _onDisplayStandPainting()
		{
			if(_panelBlocking != null)
			{
				_panelBlocking.SetPanelActive(false);
			}			

			if(GlowSprite01 != null)
			{
				GlowSprite01.gameObject.SetActive(false);
			}
			
			if(GlowSprite02 != null)
			{
				GlowSprite02.gameObject.SetActive(false);
			}
			
			if(DialogueBubble02 != null)
			{
				DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);
			}
			
			if(DialogueBubble03 != null)
			{
				DialogueBubble03.gameObject.transform.parent.gameObject.SetActive(false);
			}
			
			if(SkillIcon != null)
			{
				SkillIcon.gameObject.SetActive(false);
			}
			
			Singleton<EventRegister>.Instance.TriggerTitle(false);		
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "SaviorPage._onDisplayStandPainting");
			
			DramaManager.DelayTurnOffTime = 0.01f;			
			DramaManager.Instance.SetGroup(DramaID, _stepInfo, true);
			
			Singleton<EventRegister>.Instance.ResetPlayerPosition(TargetOffset);		
			Singleton<EventRegister>.Instance.FaceToPosOffset(TargetOffset);
			
			_saviorTaskFlag = true;
		}
		
		private void _stepInfo()
		{		
			// Shows the window text with the button label key "188". Pressing it runs
			// _onSaviorTask.
			UIStepInfo.Instance.Show(Localization.Get(WindowTextID), Localization.Get("188"), _onSaviorTask);
		}
		
		/// <summary>
		/// Hides the skill icon and sends RPC 12 with the marker 11 (the task start sent 12). It
		/// then stops polling and ends the page.
		/// </summary>
		private void _onFinish()
		{
			if(SkillIcon != null)
			{
				SkillIcon.gameObject.SetActive(false);
			}							
					
			var ObjectArray = new [] { (long)11 };
			JsonData json = new JsonData();
			((PlayerInfo)MainPlayerInfoComponent.Current.Info).SendRPC((byte)12, new object[] { 8, ObjectArray, json.ToJson() });
				
			if(_saviorCheckRoutine != null)
				StopCoroutine(_saviorCheckRoutine);
			
			PageFinish();
		}
		#endregion
		
		#region Saviors
		/// <summary>
		/// Works in two phases across ticks. For ticks of alive, alive, gone, the first tick sets
		/// _saviorTask and the third calls _onFinish. In the tick that sets the flag, the second
		/// test sees the mob alive and does nothing. If the mob never appears, the page never
		/// finishes here.
		/// </summary>
		private void _onSaviorCheck()
		{
			if (_saviorTask == false && _onAliveCheck(saviorTaskMobID) == true)
				_saviorTask = true;

			if (_saviorTask == true && _onAliveCheck(saviorTaskMobID) == false)
			{
				_saviorTask = false;					
				if (_saviorCheckRoutine != null)
					StopCoroutine(_saviorCheckRoutine);				
				_onFinish();
			}
		}		

		/// <summary>
		/// Scans every spawned GameObject and returns true if any unit with a MobInfoComponent has
		/// a matching MobID. The scan does not stop at a match. An empty container returns false.
		/// </summary>
		private bool _onAliveCheck(int mobID)
		{
			bool mobAlive = false;
			
			foreach (GameObject unityUnit in Singleton<UnitySpawnContainer>.Instance.GameObjects.Values)
			{
				var mobView = unityUnit.GetComponent<MobInfoComponent>();
				
				if (mobView != null)
				{
					var mobInfo = (MobInfo)mobView.Info;
					if (mobInfo != null)
					{
						if (mobInfo.MobID == mobID)					
							mobAlive = true;
					}
					else
						Debug.LogWarning("[SaviorPage._onAliveCheck] MobInfo null referance ");
				}
			}
			
			return mobAlive;	
		}
		
		/// <summary>
		/// Waits one second, then calls _onSaviorCheck once per second until the coroutine is
		/// stopped.
		/// </summary>
		private IEnumerator _onSaviorCheckFade()
		{
			yield return new WaitForSeconds(1f);
			while (true)
			{
				_onSaviorCheck();
				yield return new WaitForSeconds(1f);
			}
		}
		
		/// <summary>
		/// Removes itself first, then swaps glow 01 for glow 02 and bubble 02 for bubble 03. It
		/// re-enables input groups 5 and 7 and the CDButton that _onSaviorTask disabled.
		/// </summary>
		private void _onFirstSaviorClick()
		{	
			Singleton<UserInputManager>.Instance.UIEvent.RemoveClickSGButtonEvent(_onFirstSaviorClick);
			
			if(_panelBlocking != null)
			{
				_panelBlocking.SetPanelActive(false);
			}			

			if(GlowSprite01 != null)
			{
				GlowSprite01.gameObject.SetActive(false);
			}
			
			if(GlowSprite02 != null)
			{
				GlowSprite02.gameObject.SetActive(true);
			}
			
			if(DialogueBubble02 != null)
			{
				DialogueBubble02.gameObject.transform.parent.gameObject.SetActive(false);
			}
			
			if(DialogueBubble03 != null)
			{
				DialogueBubble03.gameObject.transform.parent.gameObject.SetActive(true);
			}

			// Enable skill usage.
			Singleton<UserInputManager>.Instance.UIEvent.UIEnable(5, true);
			Singleton<UserInputManager>.Instance.UIEvent.UIEnable(7, true);
			if(((Component)SkillIcon).GetComponent<CDButton>() != null)
			{
				((Component)SkillIcon).GetComponent<CDButton>().SetEnable(true);
			}
		}
		#endregion	
	}
}
