/*
 * Splits TouchScript touches into those that land on NGUI widgets and those meant for the game
 * world, and keeps a live list of each. It raises begin, moved, ended and cancelled notifications
 * and drives a click animation. Init or OnEnable attaches to the TouchManager once, and every
 * manager callback funnels into TouchManagerChanged. That method sorts the touches and hands each
 * group to a phase switch, which updates the lists and raises the events. Subscribers get
 * EventArgs.Empty and read touches through Touches and TouchesNGUI.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using TouchScript;
using OBDATEC;

namespace Zenlebex.Framework
{
	public class BaseTouchScriptMeditaor : ITouchScriptMediator
	{
		private EventHandler<EventArgs> _begin;
		private EventHandler<EventArgs> _moved;
		private EventHandler<EventArgs> _ended;
		private EventHandler<EventArgs> _cancelled;

		/// <summary>
		/// uiCamera ratio.
		/// </summary>
		public float ScaleY;

		/// <summary>
		/// uiCamera ratio.
		/// </summary>
		public float ScaleX;

		/// <summary>
		/// UICamera
		/// </summary>
		private UICamera _uiCamera;


		/// <summary>
		/// True while the four TouchManager handlers are attached. Repeated Init or OnEnable calls
		/// therefore don't attach them twice, and OnDisable only detaches what was attached.
		/// </summary>
		private bool _isEnable;

		/// <summary>
		/// activetouch for game touch.
		/// </summary>
		private List<ITouch> _activeTouches = new List<ITouch>();

		/// <summary>
		/// Touches classified as hitting NGUI. A touch stays in whichever list it entered until it
		/// ends or is cancelled.
		/// </summary>
		private List<ITouch> _activeNGUITouches = new List<ITouch>();

		/// <summary>
		/// if need.itouchs change only.
		/// </summary>
		private IList<ITouch> _itouchs = new List<ITouch>();

		/// <summary>
		/// Like _itouchs, a scratch buffer that is cleared and refilled on each manager callback;
		/// its contents only mean something during that callback.
		/// </summary>
		private IList<ITouch> _itouchsNGUI = new List<ITouch>();

		/// <summary>
		/// get active touches.
		/// </summary>
		public IList<ITouch> Touches
		{ get { return _activeTouches.AsReadOnly(); } }

		/// <summary>
		/// Read-only wrapper over the live list: it reflects later changes but does not let callers
		/// edit it.
		/// </summary>
		public IList<ITouch> TouchesNGUI
		{ get { return _activeNGUITouches.AsReadOnly(); } }

		public void AddBegan(EventHandler<EventArgs> handler)
		{ _begin += handler; }

		public void AddMoved(EventHandler<EventArgs> handler)
		{ _moved += handler; }

		public void AddEnded(EventHandler<EventArgs> handler)
		{ _ended += handler; }

		public void AddCancelled(EventHandler<EventArgs> handler)
		{ _cancelled += handler; }

		public void RemoveBegan(EventHandler<EventArgs> handler)
		{ _begin -= handler; }

		public void RemoveMoved(EventHandler<EventArgs> handler)
		{ _moved -= handler; }

		public void RemoveEnded(EventHandler<EventArgs> handler)
		{ _ended -= handler; }

		public void RemoveCancelled(EventHandler<EventArgs> handler)
		{ _cancelled -= handler; }


		/// <summary>
		/// Resets the UI camera.
		/// </summary>
		public void ResetUICamera()
		{
			// Finds a UICamera in the scene. When none exists, the scale fields keep their
			// previous values and touches skip NGUI hit testing.
			_uiCamera = UnityEngine.Object.FindObjectOfType(typeof(UICamera)) as UICamera;

			if (_uiCamera != null)
			{
				// Expects the camera's parent to carry a UIRoot, whose activeHeight is used
				// directly below.
				UIRoot uiRoot = _uiCamera.transform.parent.GetComponent < UIRoot > ();
				ScaleY = (float)uiRoot.activeHeight / (float)Screen.height;
				// Converts screen pixels to NGUI units. With activeHeight 720 on a 1920x1080
				// screen and a 16:9 camera, ScaleY is 720/1080 = 0.667 and ScaleX is (1.778 x
				// 720)/1920 = 0.667.
				ScaleX = ((_uiCamera.camera.aspect * (float)uiRoot.activeHeight) / (float)Screen.width);
			}
		}

		public void Init()
		{
			ResetUICamera();
			// Attaches only when TouchManager exists and no subscription is held; if the manager
			// is missing now, a later OnEnable can still attach.
			if (TouchManager.Instance != null && !_isEnable)
			{
				_isEnable = true;
				TouchManager.Instance.TouchesBegan += TouchBeganHandler;
				TouchManager.Instance.TouchesMoved += TouchMovedHandler;
				TouchManager.Instance.TouchesEnded += TouchEndedHandler;
				TouchManager.Instance.TouchesCancelled += TouchManagerCancelled;
			}
		}

		public void Clear()
		{
			// Copies both live lists into one batch and sends it down the cancel path, which
			// empties both lists and raises _cancelled. When nothing is tracked, both groups are
			// empty and no event is raised.
			List<ITouch> tracked = new List<ITouch>(_activeTouches);
			tracked.AddRange(_activeNGUITouches);
			TouchEventArgs args = TouchEventArgs.GetCachedEventArgs(tracked);
			TouchManagerChanged(null, args, TouchPhase.Canceled);
		}


		public void OnEnable()
		{
			ResetUICamera();
			if (TouchManager.Instance != null && !_isEnable)
			{
				_isEnable = true;
				TouchManager.Instance.TouchesBegan += TouchBeganHandler;
				TouchManager.Instance.TouchesMoved += TouchMovedHandler;
				TouchManager.Instance.TouchesEnded += TouchEndedHandler;
				TouchManager.Instance.TouchesCancelled += TouchManagerCancelled;
			}
		}

		public void OnDisable()
		{
			if (TouchManager.Instance != null && _isEnable)
			{
				_isEnable = false;
				TouchManager.Instance.TouchesBegan -= TouchBeganHandler;
				TouchManager.Instance.TouchesMoved -= TouchMovedHandler;
				TouchManager.Instance.TouchesEnded -= TouchEndedHandler;
				TouchManager.Instance.TouchesCancelled -= TouchManagerCancelled;
			}
		}

		/// <summary>
		/// Drops every tracked touch without raising any event.
		/// </summary>
		public void OnLevelWasLoaded(int index)
		{
			_activeNGUITouches.Clear();
			_activeTouches.Clear();
		}

		#region TouchManager methods

		private void TouchBeganHandler(object sender, TouchEventArgs eventArgs)
		{ TouchManagerChanged(sender, eventArgs, TouchPhase.Began); }

		private void TouchMovedHandler(object sender, TouchEventArgs eventArgs)
		{ TouchManagerChanged(sender, eventArgs, TouchPhase.Moved); }

		private void TouchEndedHandler(object sender, TouchEventArgs eventArgs)
		{ TouchManagerChanged(sender, eventArgs, TouchPhase.Ended); }

		private void TouchManagerCancelled(object sender, TouchEventArgs eventArgs)
		{ TouchManagerChanged(sender, eventArgs, TouchPhase.Canceled); }

		#endregion

		/// <summary>
		/// when touches value changed.
		/// set up NGUITouches and GameTouches.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="eventArgs">Event arguments.</param>
		private void TouchManagerChanged(object sender, TouchEventArgs eventArgs, TouchPhase touchPhase)
		{
			// With a UI camera, the batch is split and the NGUI group is handled before the game
			// group, and an empty group is skipped. On cancel, each non-empty group raises
			// _cancelled, so a batch holding both kinds raises it twice.
			if (_uiCamera != null)
			{
				_itouchs.Clear();
				_itouchsNGUI.Clear();

				//test every is ngui touch.
				for (int i = 0; i < eventArgs.Touches.Count; ++ i)
				{
					ITouch touch = eventArgs.Touches[i];

					// Touches already tracked keep their first classification. A drag that starts
					// on the game world therefore stays a game touch even after it crosses a
					// widget, and the reverse holds too.
					if (_activeTouches.Contains(touch))
					{
						_itouchs.Add(touch);
					}
					else if (_activeNGUITouches.Contains(touch))
					{
						_itouchsNGUI.Add(touch);
					}
					else
					{
						// Only new touches are hit-tested against NGUI, and the call also
						// overwrites NGUI's static lastHit.
						bool isNGUITouch = UICamera.Raycast(touch.Position, out UICamera.lastHit);
						if (isNGUITouch)
						{
							_itouchsNGUI.Add(touch);
						}
						else
						{
							_itouchs.Add(touch);
						}
					}
				}

				// if found some ngui touches, then run ngui touches event.
				TouchesNGUIProcess(touchPhase, _itouchsNGUI);

				// if found some game touches, then run game touches event.
				TouchesProcess(touchPhase, _itouchs);

			}
			else
			{
				// With no UI camera, no hit test is possible, so the whole batch takes the game
				// path and no new NGUI touches are recorded.
				TouchesProcess(touchPhase, eventArgs.Touches);
			}
		}

		/// <summary>
		/// Touches process.
		/// </summary>
		/// <param name="phase">Phase.</param>
		/// <param name="touches">Touches.</param>
		private void TouchesProcess(TouchPhase phase, IList<ITouch> touches)
		{
			if (touches.Count <= 0)
			{
				return;
			}

			switch (phase)
			{
				case TouchPhase.Began:
					TouchesBegan(touches);
					break;
				case TouchPhase.Moved:
					TouchesMoved(touches);
					break;
				case TouchPhase.Ended:
					TouchesEnded(touches);
					break;
				case TouchPhase.Canceled:
					TouchesCancelled(touches);
					break;
			}
		}

		/// <summary>
		/// Touches ngui process.
		/// </summary>
		/// <param name="phase">Phase.</param>
		/// <param name="touches">Touches.</param>
		private void TouchesNGUIProcess(TouchPhase phase, IList<ITouch> touches)
		{
			if (touches.Count <= 0)
			{
				return;
			}

			switch (phase)
			{
				case TouchPhase.Began:
					TouchesNGUIBegan(touches);
					break;
				case TouchPhase.Moved:
					TouchesNGUIMoved(touches);
					break;
				case TouchPhase.Ended:
					TouchesNGUIEnded(touches);
					break;
				case TouchPhase.Canceled:
					TouchesNGUICancelled(touches);
					break;
			}
		}
		#region touch procress

		/// <summary>
		///  touches for game Begin
		/// </summary>
		/// <param name="touches">Touches.</param>
		private void TouchesBegan(IList<ITouch> touches)
		{
			// Touches are added before _begin fires, so subscribers already see them in Touches.
			// Only the first touch of the batch starts the click animation, placed with the scale
			// factors.
			_activeTouches.AddRange(touches);

			if (_begin != null)
			{
				_begin(this, EventArgs.Empty);
			}

			if (touches.Count > 0)
			{
				AnimationUIClick.Instance.PlayStart(touches[0].Position, _uiCamera, ScaleX, ScaleY);
			}
		}

		/// <summary>
		/// touches for game Moved.
		/// </summary>
		/// <param name="touches">Touches.</param>
		private void TouchesMoved(IList<ITouch> touches)
		{
			if (_moved != null)
			{
				_moved(this, EventArgs.Empty);
			}
			if (touches.Count > 0)
			{
				AnimationUIClick.Instance.PlayRepeat(touches[0].Position);
			}
		}

		/// <summary>
		/// touches for game Ended.
		/// </summary>
		/// <param name="touches">Touches.</param>
		private void TouchesEnded(IList<ITouch> touches)
		{
			// _ended fires before the touches leave the list, so subscribers can still read the
			// ending touches through Touches.
			if (_ended != null)
			{
				_ended(this, EventArgs.Empty);
			}

			AnimationUIClick.Instance.PlayEnd();

			// Removes each tracked touch that appears in this batch; batch touches that were never
			// tracked are ignored.
			_activeTouches.RemoveAll(touches.Contains);
		}

		/// <summary>
		/// touches for game Cancelled.
		/// </summary>
		/// <param name="touches">Touches.</param>
		private void TouchesCancelled(IList<ITouch> touches)
		{
			// Clears both lists, not just the game touches, before _cancelled fires, so
			// subscribers see nothing tracked.
			_activeTouches.Clear();
			_activeNGUITouches.Clear();
			if (_cancelled != null)
			{
				_cancelled(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// touches for ngui Began
		/// </summary>
		/// <param name="touches">Touches.</param>
		private void TouchesNGUIBegan(IList<ITouch> touches)
		{
			// Mirrors TouchesBegan for NGUI touches and raises the same _begin event. Subscribers
			// can tell the two kinds apart only through Touches and TouchesNGUI.
			_activeNGUITouches.AddRange(touches);
			if (touches.Count > 0)
			{
				AnimationUIClick.Instance.PlayStart(touches[0].Position, _uiCamera, ScaleX, ScaleY);
			}
			if (_begin != null)
			{
				_begin(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// touches for ngui Moved.
		/// </summary>
		/// <param name="touches">Touches.</param>
		private void TouchesNGUIMoved(IList<ITouch> touches)
		{
			if (touches.Count > 0)
			{
				AnimationUIClick.Instance.PlayRepeat(touches[0].Position);
			}
			if (_moved != null)
			{
				_moved(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// touches for ngui Cancelled.
		/// </summary>
		/// <param name="touches">Touches.</param>
		private void TouchesNGUICancelled(IList<ITouch> touches)
		{
			_activeNGUITouches.Clear();
			_activeTouches.Clear();
			if (touches.Count > 0)
			{
				AnimationUIClick.Instance.PlayRepeat(touches[0].Position);
			}
			if (_cancelled != null)
			{
				_cancelled(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// touches for ngui Ended.
		/// </summary>
		/// <param name="touches">Touches.</param>
		private void TouchesNGUIEnded(IList<ITouch> touches)
		{
			if (_ended != null)
			{
				_ended(this, EventArgs.Empty);
			}

			AnimationUIClick.Instance.PlayEnd();

			// Only NGUI-tracked touches are removed here; game touches stay as they were.
			_activeNGUITouches.RemoveAll(touches.Contains);
		}
		#endregion

		private void TouchEffect(Vector3 position)
		{
			Debug.LogError("Unused function!! [BaseTouchScriptMeditaor.TouchEffect]");
		}

	}
}
