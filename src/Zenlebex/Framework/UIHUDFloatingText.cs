/*
 * Moves a pooled NGUI label so it appears above a world object on screen. Each frame, the selected
 * update mode converts a world point to the world camera's viewport and then to the UI camera's
 * world space, clearing z. The default mode makes the label rise from the target's cached position
 * at one world unit per second; Following tracks the top of the target's collider. Init must run
 * after Start or OnSpawned, because the properties it sets use the label those methods find.
 */
using UnityEngine;
using Zenlebex.Framework;

namespace Zenlebex.Framework
{
public class UIHUDFloatingText : MonoBehaviour
{
    public enum UpdateType : byte
	{
		Following = 0,
		ProjectToScreen = 1,
		None = 2,
	}
	
    public Vector3 CachedPos;
	
	Transform _transfrom;
	UILabel _uiLabel;
	Camera _worldCamera;
	Camera _uiCamera;
    GameObject _target;
	
	byte _updateType = (byte)UpdateType.ProjectToScreen;
	
    public Color TextColor
	{
		get { return _uiLabel.color; }
		set { _uiLabel.color = value; }
	}

	public string Text
	{
		get { return _uiLabel.text; }
		set { _uiLabel.text = value; }
	}
	
	public GameObject Target
	{
		get { return _target; }
		set
		{
			_target = value;
            // Picks the camera for the target's layer; a later Start or OnSpawned replaces it with
            // Camera.main when one exists.
            _worldCamera = NGUITools.FindCameraForLayer(_target.gameObject.layer);
		}
	}
	
	public UIFont Font
	{
		get { return _uiLabel.bitmapFont; }
		set { _uiLabel.bitmapFont = value; }
	}
	
	public Vector3 Size
	{
		get { return _uiLabel.transform.localScale; }
		set { _uiLabel.transform.localScale = value; }
	}
	
	/// <summary>
	/// Gets or adds the tween. A disabled tween is re-enabled and rewound, so reading it starts a
	/// fresh run.
	/// </summary>
	public TweenPosition TweenPosition
	{
		get
		{
			var tp = GetComponent<TweenPosition>();
			if(tp == null)
				tp = gameObject.AddComponent<TweenPosition>();
			
			if(!tp.enabled)
			{
				tp.enabled = true;
				tp.ResetToBeginning();
			}
			
			return tp;
		}
	}
	
	//To be call when UIText spawn or at runtime
	public void Init(string text, Color color, GameObject target ,Vector3 size)
	{
		Text = text;
		TextColor = color;
		Target = target;
        // A copy of the target position. ProjectToScreen moves this copy, so the label does not
        // follow the target afterwards.
        CachedPos = _target.transform.position;
        this.transform.localScale = Vector3.one;
		Size = size;
	}

    public void Release()
    {
        // Returns the object to the pool named after this type; _transfrom must already be set by
        // Start or OnSpawned.
        PathologicalGames.PoolManager.Pools[typeof(UIHUDFloatingText).Name].Despawn(_transfrom);
    }

	void Start ()
	{
		_transfrom = base.transform;
		_uiLabel = GetComponentInChildren<UILabel>();
		_uiCamera = NGUITools.FindCameraForLayer(transform.gameObject.layer);
        if (Camera.main != null)
        {
            _worldCamera = Camera.main;
        }
        else if (IntroCameraController.Instance.MainCamera != null)
        {
            _worldCamera = IntroCameraController.Instance.MainCamera;
        }
    }

    void OnSpawned()
    {
        this.enabled = true;
        _transfrom = base.transform;
        _uiLabel = GetComponentInChildren<UILabel>();
        _uiCamera = NGUITools.FindCameraForLayer(transform.gameObject.layer);
        if (Camera.main != null)
        {
            _worldCamera = Camera.main;
        }
        else if (IntroCameraController.Instance.MainCamera != null)
        {
            _worldCamera = IntroCameraController.Instance.MainCamera;
        }
    }

    void OnDespawned()
    {
        this.enabled = false;
    }

	void Update ()
	{
		float deltaTime = Time.deltaTime;
		
		switch(_updateType)
		{
            case (byte)UpdateType.Following:
				Following(deltaTime);
				break;
            case (byte)UpdateType.ProjectToScreen:
				ProjectToScreen(deltaTime);
				break;
		}
	}
	
	void Following(float deltaTime)
	{
		/*body : set position*/
		Vector3 pos = _target.collider.bounds.center;
		// Top center of the collider: the bounds' center x and z with their highest y.
		pos.y = _target.collider.bounds.max.y;
		pos = _worldCamera.WorldToViewportPoint(pos);
        pos = _uiCamera.ViewportToWorldPoint(pos);
        pos.z = 0f;
		_transfrom.position = pos;
	}

    void ProjectToScreen(float deltaTime)
    {
        // Example: at 60 frames per second each frame adds about 0.017, so after one second the
        // point has risen one unit above the cached start.
        CachedPos += Vector3.up * deltaTime;
        var pos = CachedPos;
        pos = _worldCamera.WorldToViewportPoint(pos);
        pos = _uiCamera.ViewportToWorldPoint(pos);
        pos.z = 0f;
        _transfrom.position = pos;
    }
}
}
