/*
 * Moves a pooled GameObject from where it stands to a fixed point or a followed object over a set
 * time, with an optional sideways or upward arc, then hands the object back to a shared pool.
 * Callers take a component from GetNewFlyPathScript, place its object, optionally call
 * SetDelayTime, and then call a SetTimeToPos or SetSpeedToPos overload. That call records the
 * start point and switches on Update. Update runs TimeUpdate each frame until the time is up, then
 * calls selfDestroy. selfDestroy marks the object free in the static dictionary, parks it under
 * the pool root and destroys only this component.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenlebex.Framework.Logging;

public class FlyPathScript : MonoBehaviour 
{
	/// <summary>
	/// _helfSquare is _helf squared; dividing by it scales the arc factor in ProportionForTime to 1
	/// at halfway.
	/// </summary>
	const float _helf				= 0.5f;
	const float _helfSquare			= 0.25f;
	float _speed 					= -1;
	float _delayTime				= 0f;
	bool _isBegin					= false;
	bool _isHit						= false;
	/// <summary>
	/// Set just before Destroy(this); Unity destroys components at the end of the frame, so
	/// GetNewFlyPathScript checks this flag to avoid handing back a component that is about to go.
	/// </summary>
	bool _isRemoved					= false;
	GameObject _target				= null;
	Vector3 _targetPos				= Vector3.zero;
	Vector3 _distanceVector			= Vector3.zero;
	Vector3 _shiftVector			= Vector3.zero;
	float _begiTime					= 0f;
	float _endTime					= 1f;
	Vector3 _form					= Vector3.zero;
	bool _rand						= false;
	float _origDistance				= 0f;
	public float RandWidth			= 0.09f;
	private EffectController _effectControllerConten;

	//用来生成GameObject的列表 存储gameobject 和 正在被使用的状态
	static private Dictionary<GameObject, bool> flyPathScriptObjList = new Dictionary<GameObject, bool>();
	//对象池的根
	static GameObject flyPathScriptObjRoot = null;

	/// <summary>
	/// Assigning a value stops the effect held before it, so setting null, as selfDestroy does,
	/// stops the current effect.
	/// </summary>
	public EffectController EffectControllerConten
	{
		get
		{
			return _effectControllerConten;
		}
		set
		{
			if(_effectControllerConten != null)
			{
				EffectManager.StopEffect(_effectControllerConten);
			}

			_effectControllerConten = value;
		}
	}

	static public FlyPathScript GetNewFlyPathScript(string flyName = "FlyPathScriptObj")
	{
		//找到根
		if(flyPathScriptObjRoot == null)
		{
			// The root is looked up by name before one is created, so a root already in the scene
			// is reused when the static reference is empty.
			flyPathScriptObjRoot = GameObject.Find("FlyPathScriptObjRoot");
			
			if(flyPathScriptObjRoot == null)
				flyPathScriptObjRoot = new GameObject("FlyPathScriptObjRoot");
		}
		
		//去除已经存在的非法物体,例如已经创建的new list<GameObject> 再次 new 导致列表清空
		bool hasGameObjRemove = false;
		// A destroyed Unity object compares equal to null; one such key clears the whole
		// dictionary, not just that entry.
		foreach(var goTemp in flyPathScriptObjList)
		{
			if(goTemp.Key == null)
			{
				hasGameObjRemove = true;
				break;
			}
		}
		if(hasGameObjRemove)
			flyPathScriptObjList.Clear();
		
		//寻找一个没有使用的 FlyPathScriptObj
		bool needInstantiate = true;
		GameObject returnValue = null;
		foreach(var goTemp in flyPathScriptObjList)
		{
			if(goTemp.Value == false)
			{
				returnValue = goTemp.Key;
				flyPathScriptObjList[returnValue] = true;
				needInstantiate = false;
				break;
			}
		}
		
		//需要创建新物体
		if(needInstantiate)
		{
			returnValue = new GameObject();
			returnValue.transform.parent = flyPathScriptObjRoot.transform;
			returnValue.transform.localPosition = Vector3.zero;
			returnValue.transform.localRotation = Quaternion.identity;
			returnValue.transform.localScale = Vector3.one;
			flyPathScriptObjList.Add(returnValue, true);
		}
		
		returnValue.name = flyName;
		FlyPathScript retCom = returnValue.GetComponent<FlyPathScript>();
		// A component marked removed counts as absent, so a fresh one is added beside it.
		if(retCom == null || retCom._isRemoved)
			retCom = returnValue.AddComponent<FlyPathScript>();
		
		return retCom;
	}

	/// <summary>
	/// Follows the object: its position is read again every frame, so the end point moves with it.
	/// </summary>
	public bool SetTimeToPos(GameObject to, float time, bool randV, bool randH)
	{
		_target = to;
		_targetPos = _target.transform.position;
		return SetTimeToPos(time, randV, randH);
	}

	public bool SetTimeToPos(Vector3 to, float time, bool randV, bool randH)
	{
		_target = null;
		_targetPos = to;
		return SetTimeToPos(time, randV, randH);
	}

	public bool SetSpeedToPos(GameObject to, float speed, bool randV, bool randH)
	{
		_target = to;
		_targetPos = _target.transform.position;
		return SetSpeedToPos(speed, randV, randH);
	}

	public bool SetSpeedToPos(Vector3 to, float speed, bool randV, bool randH)
	{
		_target = null;
		_targetPos = to;
		return SetSpeedToPos(speed, randV, randH);
	}

	public void SetDelayTime(float delay)
	{
		_delayTime = delay;
	}
	
	/// <summary>
	/// Once _isHit is set, the next frame snaps to a followed target's current position and returns
	/// the object to the pool.
	/// </summary>
	void Update()
	{
		if(_isBegin)
		{
			if(!_isHit)
			{
				TimeUpdate();
			}
			else
			{
				//目标点暂时追踪目标，不销毁也不创建，反复利用以节省效率
				if(_target != null)
				{
					_targetPos = _target.transform.position;
					transform.position = _targetPos;
					_target = null;
				}

				selfDestroy();
			}
		}
	}

	/// <summary>
	/// randV sets a sideways factor within ±RandWidth and randH a lift of 1/15 to 1/14 of the
	/// start-to-target distance; with neither set, the method returns before _rand is set and the
	/// path stays straight.
	/// </summary>
	private void SetRandomPath(bool randV, bool randH)
	{
		if(!randV && !randH)
			return;
		_rand = true;
		if(_target != null)
			_targetPos = _target.transform.position;
		_distanceVector = _targetPos - _form;
		_origDistance = Mathf.Sqrt(_distanceVector.x * _distanceVector.x + _distanceVector.y * _distanceVector.y + _distanceVector.z * _distanceVector.z);
		float left = 0f;
		if(randV)
			left = Random.Range(- RandWidth, RandWidth);
		float up = 0f;
		if(randH)
		 	up = Random.Range(_origDistance / 15, _origDistance / 14);
		// The shift is perpendicular to the path in the horizontal plane: a distance of (6, 0, 8)
		// with left 0.05 gives a sideways part of (0.4, −0.3), 0.5 long; a 28-unit distance gives
		// a lift between about 1.87 and 2.
		_shiftVector = new Vector3(_distanceVector.z * left, up, - _distanceVector.x * left);
	}
	
	private void SpeedUpdate()
	{
		if(_target != null)
			_targetPos = _target.transform.position;
		_distanceVector = _targetPos - _form;
		float tmpDist = 
			Mathf.Sqrt(_distanceVector.x * _distanceVector.x + _distanceVector.y * _distanceVector.y + _distanceVector.z * _distanceVector.z);
		float moveDist =  _speed * Time.deltaTime;
		if(tmpDist > moveDist)
		{
			_form += _distanceVector / tmpDist * moveDist;
			if(_rand)
			{
				float proportion = ProportionForDistance(tmpDist);
				transform.position = _shiftVector * proportion + _form;
			}
			else
				transform.position = _form;
		}
		else
		{
			_isHit = true;
			transform.position = _targetPos;
		}
	}
	
	/// <summary>
	/// During a delay the object is parked 1000 units below the origin and elapsed time does not
	/// advance, so the flight starts from zero once the delay has run out.
	/// </summary>
	private void TimeUpdate()
	{
		if(_delayTime > 0)
		{
			_delayTime -= Time.deltaTime;
			//表现不出来
			transform.position = Vector3.down * 1000;
			return;
		}

		if(_begiTime < _endTime)
		{
			// The shift is scaled by ProportionForTime, which is zero at both ends and full at
			// halfway; rate 0.25 gives 0.75 of the shift.
			float rate = _begiTime / _endTime;
			if(_target != null)
				_targetPos = _target.transform.position;
			Vector3 pos = _form + (_targetPos - _form) * rate;
			if(_rand)
			{
				float proportion = ProportionForTime(rate);
				Vector3 shift = _shiftVector * proportion;
				transform.position = pos + shift;
			}
			else
				transform.position = pos;
		}
		else
		{
			_isHit = true;
			if(_target != null)
				_targetPos = _target.transform.position;
			transform.position = _targetPos;
		}
		_begiTime += Time.deltaTime;
	}
	
	/// <summary>
	/// Speed becomes a duration from the distance at call time: 10 units at speed 4 gives 2.5
	/// seconds. A zero distance gives a zero time, which the time overload rejects.
	/// </summary>
	private bool SetSpeedToPos(float speed, bool randV, bool randH)
	{
		if(speed <= 0)
		{
			CommonLogger.Warn("[FlyPathScript] FlySpeed is Negative");
			_target = null;
			selfDestroy();
			return false;
		}

		if(_target != null)
			_targetPos = _target.transform.position;
		_distanceVector = _targetPos - transform.position;
		float tmpDist = 
			Mathf.Sqrt(_distanceVector.x * _distanceVector.x + _distanceVector.y * _distanceVector.y + _distanceVector.z * _distanceVector.z);
		return SetTimeToPos(tmpDist / speed, randV, randH);
	}
	
	/// <summary>
	/// A non-positive time sends the object straight back to the pool; on success the current
	/// position becomes the start and elapsed time restarts from zero.
	/// </summary>
	private bool SetTimeToPos(float time, bool randV, bool randH)
	{
		if(time <= 0)
		{
			CommonLogger.Warn("[FlyPathScript] FlyTime is Negative");
			_target = null;
			selfDestroy();
			return false;
		}
		
		_begiTime = 0;
		_endTime = time;
		_form = transform.position;
		InitSet(randV, randH);
		return true;
	}

	private void InitSet(bool randV, bool randH)
	{
		_isHit = false;
		_isBegin = true;
		SetRandomPath(randV, randH);
	}

	private float ProportionForDistance(float distance)
	{
		if(_origDistance > 0.01)
			return (_helfSquare - Mathf.Pow(distance / _origDistance - _helf, 2)) / _helfSquare;
		return 0;
	}

	private float ProportionForTime(float percent)
	{
		return (_helfSquare - Mathf.Pow(percent - _helf, 2)) / _helfSquare;
	}
	
	
	/// <summary>
	/// An object missing from the pool is logged and registered as free, so it can still be reused.
	/// </summary>
	private void selfDestroy()
	{
		if(flyPathScriptObjList.ContainsKey(this.gameObject) == false)
		{
			Debug.LogError("[FlyPathScript.selfDestroy]gameObject is not in flyPathScriptObjList");
			flyPathScriptObjList.Add(this.gameObject, false);
		}

		EffectControllerConten = null;
		transform.parent = flyPathScriptObjRoot.transform;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		flyPathScriptObjList[this.gameObject] = false;
		_isRemoved = true;
		Destroy(this);
	}
}
