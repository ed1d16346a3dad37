/*
 * Plays a camera fly-through from keyframe nodes held in IntroCameraDatas, hiding the scene's main
 * camera while it runs and restoring it at the end. A setup call (scene, boss or editor) picks an
 * IntroData and places this camera at node 0. IntroCameraPlay then steps _playingState from 1
 * upward, and each step tweens or jumps from node state-1 to node state. Each finished tween calls
 * OnTweenFinished to advance. Past the last node, it may add a temporary node back to the main
 * camera's pose. IntroCameraEnd then undoes that node, re-enables the main camera and fires the
 * one-shot end callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework;
using OBDATEC.ClientPlugin;

public class IntroCameraController : MonoBehaviour
{
	/// <summary>
	/// Shared singleton, filled lazily by Instance or by the first Start that finds it empty.
	/// </summary>
	private static IntroCameraController _instance = null;
	
	/// <summary>
	/// Callbacks that GoNext runs one per call, in list order; _endListDelegateIndex is the last
	/// one run, starting at -1.
	/// </summary>
	public List<Action> IntroEndListDelegate = new List<Action>() ;
	private int _endListDelegateIndex = -1;
	
	private PostEffectBloom		_postEffectBloom;
	private Camera		_mainCamera;
	
	private bool		_isMainCameraActive = true;
	
	public UIPlayTween TweenPlayer;
	public TweenPosition TweenPosition;
	public TweenRotation TweenRotation;
	public Action IntroLastEndEvent;
	public Action IntroLastEndDelegate = delegate {} ;
	public Action BeforeIntroEvent = delegate {} ;

	[HideInInspector]
	public Vector3 CameraOffset = Vector3.zero;
	
	[HideInInspector]
	public Quaternion CameraRotationOffset = Quaternion.identity;
	
	private IntroCameraDatas.IntroData _cameraData;

	private Action _gonextCallback;
	
	private Dictionary <Action, object> _introEndDelegate = new Dictionary<Action, object>();
	
	/// <summary>
	/// Index of the node being moved to; 1 means the segment from node 0 to node 1.
	/// </summary>
	private int _playingState;
	private bool _isStart = false;
	/// <summary>
	/// Set on the first IntroCameraEnd and never cleared in this class, so the Update timeout only
	/// ever ends an intro before any intro has ended.
	/// </summary>
	private bool _isStartOnce = false;
	private bool _isActive = false;

	/// <summary>
	/// Only ever set to true here; once set, IntroCameraEnd skips restoring the main camera,
	/// running callbacks and hiding this object.
	/// </summary>
	private bool _isEditor = false;

	/// <summary>
	/// True while a temporary final node, copied from the main camera's pose, sits at the end of
	/// _cameraData; IntroCameraEnd removes it.
	/// </summary>
	private bool _isAddDataTmp = false;

	private bool _isBoss = false;

	/// <summary>
	/// Deadline for non-boss intros; MaxValue means no timeout is pending.
	/// </summary>
	private DateTime _introEndTime = DateTime.MaxValue;
	
	public static IntroCameraController Instance
	{
		get
		{
			if (null == _instance)
			{
				// Builds the controller from the prefab on first access when no instance has
				// registered itself yet.
				GameObject go = Resources.Load("ResourcesAB/Camera/IntroCamera") as GameObject;
				GameObject instance = GameObject.Instantiate(go) as GameObject;
				_instance = instance.GetComponent<IntroCameraController>();
			}
			
			return _instance;
		}
	}
	
	public bool IsMainCameraActive
	{
		get
		{
			return _isMainCameraActive;
		}
	}
	
	public Camera MainCamera
	{
		get
		{
			return _mainCamera;
		}
	}

	public bool IsStartOnce
	{
		get
		{
			return _isStartOnce;
		}
	}
	
	public bool IsActive
	{
		get
		{
			return _isActive;
		}
	}

	public IntroCameraDatas.IntroData CameraData
	{
		get
		{
			return _cameraData;
		}
		
		set
		{
			_cameraData = value;
		}
	}
	
	// Use this for initialization
	public void Start () 
	{
		// Setup methods call Start by hand, so the guard keeps registration and the initial hide
		// to one run.
		if (false == _isStart)
		{
			_isStart = true;
			
			if (null == _instance)
			{
				_instance = this;
			}

			_instance.gameObject.SetActive(false);
		}
		
		// 刪除 cloned instance 附帶的 Audio Listener (因為有 main camera 的 listener 了)
		AudioListener audioListener = _instance.gameObject.GetComponent<AudioListener>();
		if (null != audioListener)
		{
			Destroy(audioListener);
		}
	}

	private void Update()
	{
		// Fallback end for intros whose tween callbacks stop arriving, reset to MaxValue first so
		// it fires once.
		if (_introEndTime < DateTime.Now) 
		{
			_introEndTime = DateTime.MaxValue;
			if (false == _isStartOnce)
			{
				IntroCameraEnd();
			}
		}
	}

	public void OnDestroy()
	{
		if (null != _mainCamera && false == _isMainCameraActive)
		{
			_mainCamera.gameObject.SetActive(true);
			_isMainCameraActive = true;
		}
		
		// Unlike IntroCameraEnd, this does not clear the dictionary.
		foreach (var kv in _introEndDelegate)
		{
			if (null != kv.Value)
			{
				kv.Key();
			}
		}

		if (null != IntroLastEndDelegate)
		{
			IntroLastEndDelegate();
			IntroLastEndDelegate = delegate {};
		}

		if (null != IntroLastEndEvent)
		{
			IntroLastEndEvent();
			IntroLastEndEvent = delegate(){};
		}
	}
	
	/// <summary>
	/// Each call runs the next list callback before moving the index. When the list is used up, it
	/// runs the stored callback once and drops it.
	/// </summary>
	public void GoNext()
	{
		if (_endListDelegateIndex + 1 < IntroEndListDelegate.Count)
		{
			IntroEndListDelegate[_endListDelegateIndex+1]();
			_endListDelegateIndex++;
		}
		else if (null != _gonextCallback)
		{
			_gonextCallback();
			_gonextCallback = null;
		}
	}
	
	public void SetGoNextCallback(Action callback)
	{
		_gonextCallback = callback;
	}
	
	/// <summary>
	/// Camera.main only finds an enabled camera tagged MainCamera, so while the intro hides it, the
	/// cached _mainCamera is returned instead.
	/// </summary>
	public Camera GetCurrentMainCamera()
	{
		if (null == Camera.main)
		{
			if (null != MainCamera)
			{
				return MainCamera;
			}
			else
			{
				return null;
			}
		}

		return Camera.main;
	}

	/// <summary>
	/// Prefers data keyed by the scene element ID and falls back to the current scene name.
	/// </summary>
	public void SetUPSceneIntroCamera()
	{
		if (introCameraDatasContainsKey(AvatarHelper.Instance.SceneElementID.ToString ()))
		{
			setUPIntroCameraByKey(AvatarHelper.Instance.SceneElementID.ToString());
		}
		else
		{
			setUPIntroCameraByKey(Singleton<SceneManager>.Instance.CurrentSceneName);
		}
	}

	public void SetUPBossIntroCamera(MobInfo info)
	{
		setUPIntroCameraByKey(info.ModelID.ToString());
	}

	/// <summary>
	/// Same preparation as setUPIntroCameraByKey, but the data comes from the caller and the camera
	/// is not moved to node 0.
	/// </summary>
	public void SetUPIntroCameraEditor(IntroCameraDatas.IntroData cameraData)
	{
		Start();
		
		_isEditor = true;
		
		_cameraData = cameraData;

		if (null != _cameraData)
		{
			if (null == _postEffectBloom)
			{
				_postEffectBloom = GetComponent<PostEffectBloom>();
				if (null == _postEffectBloom)
				{
					_postEffectBloom = gameObject.AddComponent<PostEffectBloom>();
				}
			}
			
			if (null == _mainCamera)
			{
				GameObject mainCameraObj = GameObject.Find("Main Camera");
				if (null != mainCameraObj)
				{
					_mainCamera = mainCameraObj.GetComponent<Camera>();
					if (null != _mainCamera)
					{
						PostEffectBloom mainPostEffectBloom = mainCameraObj.GetComponent<PostEffectBloom>();
						if (null != mainPostEffectBloom && null != _postEffectBloom)
						{
							_postEffectBloom.BloomIntensity = mainPostEffectBloom.BloomIntensity;
							_postEffectBloom.BloomThreshold = mainPostEffectBloom.BloomThreshold;
							_postEffectBloom.BloomSampleDistance = mainPostEffectBloom.BloomSampleDistance;
							_postEffectBloom.BloomSampleCount = mainPostEffectBloom.BloomSampleCount;
							_postEffectBloom.BloomColor = mainPostEffectBloom.BloomColor;
						}
						
						_mainCamera.gameObject.SetActive(false);
						_isMainCameraActive = false;
					}
				}
			}
			
			_instance.gameObject.SetActive(true);

			if ( null == TweenPlayer ) TweenPlayer = GetComponent<UIPlayTween>();
			if ( null == TweenPosition ) TweenPosition = GetComponent<TweenPosition>();
			if ( null == TweenRotation ) TweenRotation = GetComponent<TweenRotation>();
			
			if ( null == TweenPlayer || null == TweenPosition || null == TweenRotation )
			{
				Debug.LogError("[IntroCameraController.SetUPIntroCameraEditor] Tween null");
			}
		}
		else
		{
			Debug.LogError("[IntroCameraController.SetUPIntroCameraEditor] _cameraData null");
		}
	}

	public void IntroCameraPlayEditor(IntroCameraDatas.IntroData cameraData, bool isBoss = false)
	{
		if (false == IsActive)
		{
			_isEditor = true;
			
			_cameraData = cameraData;
			
			IntroCameraPlay(isBoss);
		}
	}

	/// <summary>
	/// Ignored while an intro is already running.
	/// </summary>
	public void IntroCameraPlay(bool isBoss)
	{
		if (false == IsActive)
		{
			if (null != BeforeIntroEvent)
			{
				BeforeIntroEvent();
				// Nulled after one call, so it fires for one play only unless reassigned.
				BeforeIntroEvent = null;
			}

			_isActive = true;
			
			_isBoss = isBoss;
			
			_playingState = 1;

			if (false == isBoss) 
			{
				// Example: durations 1, 0.1 and 2 give a timeout 4.1 s from now. Boss intros get
				// no timeout because their durations scale with Time.timeScale.
				_introEndTime = DateTime.Now.AddSeconds(GetCameraTotalDuration () + 1);
			}
			
			playTweenCheck();
		}
	}

	// call from Tween
	public void OnTweenFinished()
	{
		// Tweens call this on completion, and playTeleport calls it directly, so zero-length
		// segments chain without waiting a frame.
		_playingState = _playingState + 1;
		
		playTweenCheck();
	}

	public void IntroCameraEnd()
	{
		// Drops the node added by playTweenCheck so the shared IntroData keeps its loaded node
		// count.
		if (_isAddDataTmp)
		{
			int cameraNodeCount = _cameraData.NodeCount - 1;
			_cameraData.RemoveCameraPosition(cameraNodeCount);
			_cameraData.RemoveCameraRotation(cameraNodeCount);
			_cameraData.RemoveCameraDuration(cameraNodeCount);
			_isAddDataTmp = false;
		}

		_isStartOnce = true;

		_isActive = false;
		
		_isBoss = false;

		CameraOffset = Vector3.zero;
		CameraRotationOffset = Quaternion.identity;

		if (false == _isEditor)
		{
			if (null != _mainCamera && false == _isMainCameraActive)
			{
				_mainCamera.gameObject.SetActive(true);
				_isMainCameraActive = true;
			}



			// Only entries whose caller is non-null are invoked, then all are cleared so the next
			// intro starts empty.
			foreach (var kv in _introEndDelegate)
			{
				if (null != kv.Value)
				{
					kv.Key();
				}
			}
			_introEndDelegate.Clear();
			
			if (null != IntroLastEndDelegate)
			{
				IntroLastEndDelegate();
				IntroLastEndDelegate = delegate {};
			}
			
			if (null != IntroLastEndEvent)
			{
				IntroLastEndEvent();
				IntroLastEndEvent = delegate(){};
			}
			
			if (null != _instance)
			{
				_instance.gameObject.SetActive(false);
			}

		}
	}
	
	/// <summary>
	/// A null caller means nothing is registered. Registering an action again keeps one entry and
	/// replaces its caller.
	/// </summary>
	public void AddIntroEndDelegate(Action action, System.Object caller)
	{
		if (null != caller)
		{
			if (_introEndDelegate.ContainsKey(action))
			{
				_introEndDelegate[action] = caller;
			}
			else
			{
				_introEndDelegate.Add(action, caller);
			}
		}
	}
	
	public bool IntroCameraDatasContainsKey(string key)
	{
		return introCameraDatasContainsKey( key );
	}

	/// <summary>
	/// Exact key match through string CompareTo. If no entry matches, _cameraData stays null and
	/// the main camera is left alone.
	/// </summary>
	private void setUPIntroCameraByKey(string introCameraKey)
	{
		Start();
		
		if (false == IsActive)
		{
			_cameraData = null;
			
			for (int i = 0; i < IntroCameraDatas.CameraData.Count; i ++)
			{
				if (introCameraKey.CompareTo(IntroCameraDatas.CameraData[i].IntroCameraKey) == 0)
				{
					_cameraData = IntroCameraDatas.CameraData[i];

					// Uses node 0 as stored, without CameraOffset or CameraRotationOffset.
					_instance.gameObject.transform.position = _cameraData.GetCameraPosition(0);
					_instance.gameObject.transform.rotation = Quaternion.Euler (_cameraData.GetCameraRotation(0));
					_instance.gameObject.SetActive(true);
					break;
				}
			}
			
			if (null != _cameraData)
			{
				Debug.Log("[IntroCameraController.setUPIntroCameraByKey] introCameraKey: " + introCameraKey);

				if (null == _postEffectBloom)
				{
					_postEffectBloom = GetComponent<PostEffectBloom>();
					if (null == _postEffectBloom)
					{
						_postEffectBloom = gameObject.AddComponent<PostEffectBloom>();
					}
				}

				// The first time, the main camera is found by object name and its bloom settings
				// are copied onto this camera. Later setups just hide the cached camera.
				if (null == _mainCamera) 
				{
					GameObject mainCameraObj = GameObject.Find ("Main Camera");
					if (null != mainCameraObj) 
					{
						_mainCamera = mainCameraObj.GetComponent<Camera>();
						if (null != _mainCamera) 
						{
							PostEffectBloom mainPostEffectBloom = mainCameraObj.GetComponent<PostEffectBloom>();
							if (null != mainPostEffectBloom && null != _postEffectBloom)
							{
								_postEffectBloom.BloomIntensity = mainPostEffectBloom.BloomIntensity;
								_postEffectBloom.BloomThreshold = mainPostEffectBloom.BloomThreshold;
								_postEffectBloom.BloomSampleDistance = mainPostEffectBloom.BloomSampleDistance;
								_postEffectBloom.BloomSampleCount = mainPostEffectBloom.BloomSampleCount;
								_postEffectBloom.BloomColor = mainPostEffectBloom.BloomColor;
							}

							_mainCamera.gameObject.SetActive(false);
							_isMainCameraActive = false;
						}
					}
				}
				else
				{
					_mainCamera.gameObject.SetActive(false);
					_isMainCameraActive = false;
				}

				if ( null == TweenPlayer ) TweenPlayer = GetComponent<UIPlayTween>();
				if ( null == TweenPosition ) TweenPosition = GetComponent<TweenPosition>();
				if ( null == TweenRotation ) TweenRotation = GetComponent<TweenRotation>();

				if ( null == TweenPlayer || null == TweenPosition || null == TweenRotation )
				{
					Debug.LogError("[IntroCameraController.SetUPIntroCamera] Tween null. introCameraKey: " + introCameraKey);
				}
			}
			else
			{
				Debug.LogWarning("[IntroCameraController.SetUPIntroCameraEditor] _cameraData null. introCameraKey: " + introCameraKey);
			}
		}
	}


	/// <summary>
	/// Advances or finishes playback. While _playingState is below NodeCount, it plays that
	/// segment. Otherwise the intro ends unless the last segment is long enough to blend back to
	/// the main camera.
	/// </summary>
	private void playTweenCheck()
	{
		if (null == _cameraData || _playingState >= _cameraData.NodeCount)
		{
			if (null == _cameraData)
			{
				IntroCameraEnd();
			}
			else
			{
				// 補一段防呆機制
				float durationTime = _isBossModulateTime(_cameraData.GetCameraDuration(_playingState - 1));
				
				// Example: NodeCount 3 and durations 1, 0.1, 2 give tween 0→1, jump to 2, then
				// state 3. Duration[2]=2 is at least 0.2, so node 3 is added at the main camera's
				// pose with duration 0 and tweened to. At state 4, duration[3]=0 ends the intro.
				if (durationTime >= IntroCameraDatas.CameraDurationMinima && null != MainCamera)
				{
					_isAddDataTmp = true;
					_cameraData.AddCameraPosition(MainCamera.gameObject.transform.position);
					
					_cameraData.AddCameraRotation(MainCamera.gameObject.transform.rotation.eulerAngles);
					
					_cameraData.AddCameraDuration(0f);
					
					playTweenInter(_playingState);
				}
				else
				{
					IntroCameraEnd();
				}
			}
		}
		else
		{
			playTweenInter(_playingState);
		}
	}

	/// <summary>
	/// Jumps straight to the node, then advances immediately.
	/// </summary>
	private void playTeleport(int playingState)
	{
		setCameraPosition(_cameraData.GetCameraPosition(playingState));
		
		setCameraRotation(_cameraData.GetCameraRotation(playingState));
		
		OnTweenFinished();
	}

	/// <summary>
	/// The segment into node playingState uses the duration stored on node playingState-1.
	/// Durations under CameraDurationMinima jump instead of tweening, because the tween does not
	/// move for 0 or negative values.
	/// </summary>
	private void playTweenInter(int playingState)
	{
		float durationTime = _isBossModulateTime(_cameraData.GetCameraDuration(playingState - 1));
		
		if (durationTime >= IntroCameraDatas.CameraDurationMinima)
		{
			setTweenPosition(_cameraData.GetCameraPosition(playingState - 1), _cameraData.GetCameraPosition(playingState));
			
			setTweenRotation(_cameraData.GetCameraRotation(playingState - 1), _cameraData.GetCameraRotation(playingState));
			
			setTweenDuration(durationTime);
			
			TweenPlayer.Play( true );
		}
		else
		{
			playTeleport(playingState);
		}
	}

	/// <summary>
	/// Data nodes are rotated by CameraRotationOffset and then shifted by CameraOffset. The
	/// temporary node is already a world pose, so it is used unchanged.
	/// </summary>
	private void setTweenPosition(Vector3 from, Vector3 to)
	{
		TweenPosition.from = CameraOffset + CameraRotationOffset * from;

		if (_isAddDataTmp)
		{
			TweenPosition.to = to;
		}
		else
		{
			TweenPosition.to = CameraOffset + CameraRotationOffset * to;
		}
	}
	
	private void setCameraPosition(Vector3 to)
	{
		if (_isAddDataTmp)
		{
			gameObject.transform.position = to;
		}
		else
		{
			gameObject.transform.position = CameraOffset + CameraRotationOffset * to;
		}
	}
	
	private void setTweenRotation(Vector3 from, Vector3 to)
	{
		// Rotations combine the offset with the node rotation as quaternions and then convert back
		// to Euler angles for the tween.
		TweenRotation.from = (CameraRotationOffset * Quaternion.Euler(from)).eulerAngles;
		
		if (_isAddDataTmp)
		{
			TweenRotation.to = Quaternion.Euler(to).eulerAngles;
		}
		else
		{
			TweenRotation.to = (CameraRotationOffset * Quaternion.Euler(to)).eulerAngles;
		}
	}
	
	private void setCameraRotation(Vector3 to)
	{
		if (_isAddDataTmp)
		{
			gameObject.transform.rotation = Quaternion.Euler(to);
		}
		else
		{
			gameObject.transform.rotation = CameraRotationOffset * Quaternion.Euler(to);
		}
	}

	/// <summary>
	/// For boss intros, durations are multiplied by Time.timeScale; for example, 2 s at timeScale
	/// 0.5 becomes 1 s. Others are unchanged.
	/// </summary>
	private float _isBossModulateTime(float durationTime) 
	{
		float modulate = 1f;

		if (_isBoss) 
		{
			modulate = Time.timeScale;
		}

		return durationTime * modulate;
	}
	
	private void setTweenDuration(float durationTime)
	{
		TweenPosition.duration = durationTime;
		TweenRotation.duration = durationTime;
	}

	// IntroCameraKey 完全比對
	private bool introCameraDatasContainsKey(string key)
	{
		for (int i = 0; i < IntroCameraDatas.CameraData.Count; i ++)
		{
			if (key.CompareTo(IntroCameraDatas.CameraData[i].IntroCameraKey) == 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Sums the stored durations of the first NodeCount nodes; with no data this is 0.
	/// </summary>
	private double GetCameraTotalDuration()
	{
		double durationTime = 0f;

		if (null == _cameraData)
		{
			return durationTime;
		}

		for (int i = 0; i < _cameraData.NodeCount; i ++)
		{
			durationTime += _cameraData.CameraDuration[i];
		}

		return durationTime;
	}
}
