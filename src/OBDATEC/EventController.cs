/*
 * Drives a linear tutorial: EventList steps are numbered in order and subscribed to
 * EventRegister.TriggerEvent, which is fired with Progress to open the current step. Awake
 * publishes this controller's entry points on EventRegister. OnStartUp numbers the steps, resumes
 * from the step saved in AvatarHelper and, when OnTutorial is 1, waits for the player entity
 * before firing the first event. A finished step calls TriggerNextID, which shows a success
 * animation (not after the last step) and then advances Progress. Past the last step the
 * completion request is sent and FinishTrigger unhooks the steps and hides the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OBDATEC;
using LitJson;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework;
using System;
using OBDATEC.Protocol;

namespace OBDATEC
{
	/*Grand Controller on Tutorial*/

	public class EventController : MonoBehaviour
	{
		/// <summary>
		/// Steps in tutorial order; null entries are skipped when numbering, so a step's EventID
		/// counts only the non-null entries before it.
		/// </summary>
		public BaseStep[] EventList;

		/// <summary>
		/// Index of the open step in EventID numbering; it is mirrored into
		/// AvatarHelper.Instance.TutorialStep so a restart resumes from it.
		/// </summary>
		public int Progress = 0;
		/// <summary>
		/// Number of non-null steps, set by OnStartUp; Progress reaching it means the tutorial is
		/// done.
		/// </summary>
		private int _totalProgress = 0;

		/// <summary>
		/// Seconds the success animation stays up before _animationEnd advances to the next step.
		/// </summary>
		public float AnimationLiveSecond = 2.5f;

		Transform _titleUI = null;

		GameObject _animation = null; // show success when raising level

		// count down for connection
		int _coroutineCount;

		public void OnStartUp()
		{
			gameObject.SetActive(true);

			// Replacing these with no-ops makes a second start request do nothing and drops any
			// handlers left on TriggerEvent before the loop below subscribes the steps again.
			Singleton<EventRegister>.Instance.TriggerTutorialStart = ()=>{ };
			Singleton<EventRegister>.Instance.TriggerEvent = (int a)=>{};

			_titleUI = gameObject.GetComponent<Transform>().Find("Title");
			// GetComponentsInChildren without includeInactive also returns this object's own
			// components but skips inactive children, so steps on already inactive objects are not
			// turned off here.
			BaseStep[] childStep = gameObject.GetComponentsInChildren<BaseStep>();
			for(var i=0;i<childStep.Length;i++)
			{
				childStep[i].SelfTurnOff();
			}

			Progress = 0;
			for(var i=0;i<EventList.Length;i++)
			{
				// Example: EventList [A, null, B] gives A EventID 0 and B EventID 1, and
				// _totalProgress becomes 2.
				if(EventList[i] != null)
				{
					// register from the first step to the last
					Singleton<EventRegister>.Instance.TriggerEvent += EventList[i].OnTriggerEvent;
					EventList[i].EventID = Progress;
					Progress++;
				}
			}
			_totalProgress = Progress;

			// Progress served as a counter above and is now overwritten with the saved step, so a
			// resumed tutorial fires TriggerEvent with that step's EventID.
			Progress = AvatarHelper.Instance.TutorialStep;

			// Only when OnTutorial is 1 is the first event fired; otherwise the steps are numbered
			// and subscribed but nothing opens here.
			if(AvatarHelper.Instance.OnTutorial == 1)
			{
				// stop touchSctipt
				Singleton<BlockingPanel>.Instance.TurnOn( BlockingPanel.BlockingType.TutorialPreLoading, 50 );
				Singleton<EventRegister>.Instance.TriggerTitle(false);

				Singleton<UserInputManager>.Instance.UIEvent.UIVisiable( (int)UserInputManager.UIEnum.UI_Tutorial, false, "EventController.OnStartUp" );
				Singleton<UserInputManager>.Instance.UIEvent.IsActive = false;

				// One retry budget shared by both polling loops in _onTutorialAcceptQuest.
				_coroutineCount = 5;

				StartCoroutine(_onTutorialAcceptQuest());
			}
		}

		public void TriggerNextEvent( int progressID )
		{
			// A mismatch is only logged; the step still advances from the current Progress, not
			// from progressID.
			if ( Progress != progressID )
			{ Debug.LogWarning("[EventController.TriggerNextEvent] progressID("+progressID+") != _progress("+Progress+")"); }
			TriggerNextEvent();
		}

		public void TriggerNextEvent()
		{
			// Example with 3 steps: Progress 0 or 1 plays the success animation first, while
			// Progress 2 is the last step and goes straight to OnNextEvent, which ends the
			// tutorial.
			if(Progress+1 >= _totalProgress)
			{
				// last step in this trigger
				OnNextEvent();
			}
			else
			{
				// Input and the tutorial UI stay blocked until _animationEnd, which runs after the
				// prefab loads and AnimationLiveSecond has passed.
				Singleton<BlockingPanel>.Instance.TurnOn( BlockingPanel.BlockingType.SuccessAnime, 50 );
				Singleton<EventRegister>.Instance.TriggerTitle(false);

				Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UserInputManager.UIEnum.UI_Tutorial, false, "EventController.TriggerNextEvent");
				Singleton<UserInputManager>.Instance.UIEvent.IsActive = false;

				StartCoroutine(
				               Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(gameObject, _animationLoaded, 
				                                                                       "ResourcesAB/AnimationUI/AnimationUI_success", "UI Root", true)    
				               );
			}
		}

		public void FinishTrigger()
		{
			Singleton<EventRegister>.Instance.RegisterState = EventRegister.EventState.idle;

			// Clearing these makes late TriggerNextID, TriggerNext or TriggerFinish calls from
			// steps do nothing once the tutorial is over.
			Singleton<EventRegister>.Instance.TriggerNextID = (int a)=>{};
			Singleton<EventRegister>.Instance.TriggerNext = ()=>{};
			Singleton<EventRegister>.Instance.TriggerFinish = (bool a)=>{};

			//currently don't register event for replay
			foreach(var eventStep in EventList)
			{
				// The as-cast only filters out null entries, since EventList already holds
				// BaseStep.
				if(eventStep as BaseStep != null)
				{
					Singleton<EventRegister>.Instance.TriggerEvent -= ((BaseStep)eventStep).OnTriggerEvent;
					((BaseStep)eventStep).SelfTurnOff(); // recover unEnable, if necessary
				}
			}

			// With OnTutorial no longer 1, a later OnStartUp numbers the steps but does not start
			// _onTutorialAcceptQuest.
			AvatarHelper.Instance.OnTutorial = 2;

			Singleton<EventRegister>.Instance.RegisterState = EventRegister.EventState.idle;

			gameObject.SetActive(false);
		}

		public void FinishTrigger(bool completeFlag)
		{
			// Only a completed tutorial sends the Quest request; FinishTrigger() runs either way.
			if( completeFlag == true )
			{
				// set tutorial complete
				long[] reqEventID = new long[] { 9, 0 };
				// A freshly made JsonData with no content set is serialized as the request
				// content.
				JsonData reqJSON = new JsonData();
				(MainPlayerInfoComponent.Current.Info as PlayerInfo).SendRPC( (byte)Protocol.EntityBase.PlayerInfoRPC.MiscCmd, 
					(int)Protocol.EntityBase.PlayerInfoRPC_MiscCmd.Quest, reqEventID, reqJSON.ToJson() );
			}

			FinishTrigger();
		}

		public void _triggerTitle(bool isActive)
		{
			// _titleUI is only found in OnStartUp, so title calls that arrive earlier do nothing.
			if(_titleUI != null)
			{
				_titleUI.gameObject.SetActive(isActive);
			}
		}

		private void Awake()
		{
			// Gameobject.Active( false ) would result no function (time.sleep), so set it active to start
			gameObject.SetActive(true);

			// TriggerFinish is a bool delegate and binds to FinishTrigger(bool), so the caller
			// decides whether the completion request is sent.
			Singleton<EventRegister>.Instance.TriggerNextID = TriggerNextEvent;
			Singleton<EventRegister>.Instance.TriggerNext = TriggerNextEvent;
			Singleton<EventRegister>.Instance.TriggerFinish = FinishTrigger;
			Singleton<EventRegister>.Instance.TriggerTutorialStart = OnStartUp;
			Singleton<EventRegister>.Instance.TriggerTitle = _triggerTitle;

			// The delegates above stay callable while the object is inactive; OnStartUp activates
			// it before starting coroutines, which Unity refuses on an inactive object.
			gameObject.SetActive(false); // off at init
		}

		private void Start ()
		{
		}

		private void OnEnable()
		{
		}

		private IEnumerator _onTutorialAcceptQuest()
		{

			yield return new WaitForSeconds( 1.0f );
			// check MainPlayerInfoComponent is ready
			while( MainPlayerInfoComponent.Current == null )
			{
				// Each failed check costs one unit of the shared budget; starting from 5, a player
				// entity that never appears is given up after four 2-second waits, about 9 seconds
				// including the first wait.
				_coroutineCount--;
				if( _coroutineCount <= 0 )
				{
					// On giving up, the blocking panel is lifted and input and the tutorial UI are
					// restored, but no step is triggered.
					Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.TutorialPreLoading);
					Debug.LogWarning("[EventController._onTutorialAcceptQuest]MainPlayerInfoComponent is null");
					Singleton<UserInputManager>.Instance.UIEvent.IsActive = true;
					Singleton<UserInputManager>.Instance.UIEvent.UIVisiable( (int)UserInputManager.UIEnum.UI_Tutorial, true, "EventController._onTutorialAcceptQuest" );
					yield break;
				}
				yield return new WaitForSeconds( 2.0f );
				continue;
			}

			// Reaching here means Current is set; Info is polled on whatever budget the first loop
			// left.
			while( MainPlayerInfoComponent.Current.Info == null )
			{
				_coroutineCount--;
				if( _coroutineCount <= 0 )
				{
					Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.TutorialPreLoading);
					Singleton<UserInputManager>.Instance.UIEvent.IsActive = true;
					Singleton<UserInputManager>.Instance.UIEvent.UIVisiable( (int)UserInputManager.UIEnum.UI_Tutorial, true, "EventController._onTutorialAcceptQuest" );
					yield break;
				}
				yield return new WaitForSeconds( 2.0f );
				continue;
			}

			// register the quest by assigning tutorial event id and content string
			// req - content if any, else ""
			// rsp - content or ""
			long[] req = new long[] { 8 };
			// Sent only once the player entity and its Info exist, because the request goes
			// through that PlayerInfo.
			JsonData reqJSON = new JsonData();
			( MainPlayerInfoComponent.Current.Info as PlayerInfo ).SendRPC( (byte)Protocol.EntityBase.PlayerInfoRPC.MiscCmd, 
				(int)Protocol.EntityBase.PlayerInfoRPC_MiscCmd.Quest, req, reqJSON.ToJson() );

			Singleton<BlockingPanel>.Instance.TurnOff( BlockingPanel.BlockingType.TutorialPreLoading );
			Singleton<EventRegister>.Instance.TriggerTitle(true);

			Singleton<UserInputManager>.Instance.UIEvent.IsActive = true;

			// Firing with the saved Progress makes a resumed tutorial open the step it stopped at
			// rather than step 0.
			Singleton<EventRegister>.Instance.TriggerEvent(Progress); // start from the last opened progress

			yield return new WaitForSeconds( 1.0f ); // wait for showing the title
			( MainPlayerInfoComponent.Current.Info as PlayerInfo ).SendRPC( (byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.SendGMCommand, "BackPack" );

			yield break;
		}

		// showSuccess
		private void _animationLoaded(GameObject downloadedGameObject, List<object> paraObj)
		{
			// Keeping the instance lets _animationEnd destroy it; player movement is frozen while
			// it plays.
			_animation = downloadedGameObject;
			SetPlayerMovingState(Protocol.EntityBase.MovingState.Ignored);
			// Invoke finds the method by name, so renaming _animationEnd would silently stop the
			// tutorial from advancing.
			Invoke("_animationEnd",AnimationLiveSecond);
		}

		private void _animationEnd()
		{
			if(_animation != null)
			{
				Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_animation, false);
				_animation = null;
			}
			// Movement, input and the title are all restored before OnNextEvent fires the next
			// step.
			SetPlayerMovingState(Protocol.EntityBase.MovingState.Idle);

			Singleton<BlockingPanel>.Instance.TurnOff( BlockingPanel.BlockingType.SuccessAnime );
			Singleton<EventRegister>.Instance.TriggerTitle(true);

			Singleton<UserInputManager>.Instance.UIEvent.IsActive = true;
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UserInputManager.UIEnum.UI_Tutorial, true, "EventController._animationEnd");

			OnNextEvent();
		}

		private void OnNextEvent()
		{
			// Progress is saved to AvatarHelper before the end check, so it briefly equals
			// _totalProgress there before both are reset to 0.
			Progress ++;
			AvatarHelper.Instance.TutorialStep = Progress;
			// Example with 3 steps: leaving step 2 makes Progress 3, which ends the tutorial;
			// leaving step 0 makes it 1 and fires TriggerEvent(1).
			if(Progress >= _totalProgress)
			{
				Progress = 0;
				AvatarHelper.Instance.TutorialStep = 0;

				Singleton<UserInputManager>.Instance.UIEvent.IsActive = true;
				Singleton<UserInputManager>.Instance.UIEvent.UIVisiable((int)UserInputManager.UIEnum.UI_Tutorial, true, "EventController.OnNextEvent");
				// Progress and the saved step are reset first, so a later start of this tutorial
				// begins from the first step.
				FinishTrigger(true);
			}
			else
			{
				Singleton<EventRegister>.Instance.TriggerEvent(Progress);
			}
		}

		private void SetPlayerMovingState(Protocol.EntityBase.MovingState state)
		{
			// For Ignored, pending touch input is cleared even without a player entity, and the
			// state is set while MovingStateActive is still on, which is then switched off.
			if(state == Protocol.EntityBase.MovingState.Ignored)
			{
				Singleton<UserInputManager>.Instance.TouchScriptMediator.Clear(); //clear moving and request of current touch even in the beginning of tutorial
											
				if(MainPlayerInfoComponent.Current != null)
				{
					MainPlayerInfoComponent.Current.SetMovingState(state);
					MainPlayerInfoComponent.Current.MovingStateActive = false;
				}
			}
			else if(state == Protocol.EntityBase.MovingState.Idle)
			{
				// For Idle the order is reversed: MovingStateActive is switched on before the
				// state is set.
				if(MainPlayerInfoComponent.Current != null)
				{
					MainPlayerInfoComponent.Current.MovingStateActive = true;
					MainPlayerInfoComponent.Current.SetMovingState(state);
				}
			}
			else
			{
				// Any other state is passed through without touching MovingStateActive.
				if(MainPlayerInfoComponent.Current != null)
				{
					MainPlayerInfoComponent.Current.SetMovingState(state);
				}
			}
		}

	}
}
