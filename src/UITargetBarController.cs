/*
 * Fades a target's floating bar in and out as a collider named _sensorName moves through a trigger
 * sphere on this detector object. Init must run before any trigger message: it caches the camera,
 * owner renderer, bar and parent transform that the handlers read, sizes the sphere (resized for
 * mobs with a non-zero Scale), attaches a UIPlayTween and TweenAlpha to the bar and may add a
 * UIInterActiveOrderController. The bar goes onto the "NGUI" layer at once if the intro camera has
 * started, or else when its last-end event fires. Both handlers deactivate the bar outright when
 * the owner is off camera.
 */
using UnityEngine;
using OBDATEC;

public class UITargetBarController : MonoBehaviour
{
	/// <summary>
	/// Trigger handlers fade the bar only for a collider whose GameObject has exactly this name;
	/// any other collider gets no further than the visibility check.
	/// </summary>
	const string _sensorName = "MainPlayerInfo";
	const string _telePortKey = "CT";
	const float _tweenerDuration = 0.5f;
	const float _mobScaleDivisor = 10000f;

	OBDATEC.UIBaseBar _bloodInstance;
	GameObject _healthInstance;
	Renderer _renderOwner;
	Camera _mainCamera;
	Transform _mainCameraTrans;
	Transform _bloodParentTrans;
	UIPlayTween _bloodTweener;
	/// <summary>
	/// Compared with a squared horizontal distance, so the bar fades out within about 3.16 units
	/// (the square root of 10) of the camera.
	/// </summary>
	float _minDistanceCamera = 10;

	/// <summary> Gets _bloodInstance from this class gets. </summary>
	public OBDATEC.UIBaseBar BarInstance { get { return _bloodInstance; } }
	UIPlayTween Tweener
	{
		get { return _bloodTweener; }
		set { _bloodTweener = value; }
	}
	Camera MainCamera
	{
		get { return _mainCamera; }
	}
	Renderer RenderOwner
	{
		get { return _renderOwner; }
	}
	Transform MainCameraTrans
	{
		get { return _mainCameraTrans; }
	}
	Transform BloodParentTrans
	{
		get { return _bloodParentTrans; }
	}
	GameObject HealthInstance
	{
		get { return _healthInstance; }
	}
	public void Init(int index, OBDATEC.PlayerInfoComponent component, Renderer render, OBDATEC.UIBaseBar healthBar, float sideLength)
	{
		// The camera is read once here; the handlers keep using this one even if
		// IntroCameraController later hands out a different camera.
		_mainCamera = IntroCameraController.Instance.GetCurrentMainCamera();
		_renderOwner = render;
		_bloodInstance = healthBar;
		_bloodParentTrans = transform.parent;
		_mainCameraTrans = _mainCamera.transform;
		_healthInstance = healthBar.gameObject;
		GameObject detectGameObject = this.gameObject;
		GameObject healthGameObject = healthBar.gameObject;
		UIlayerSettingHelper.SettingLayer(detectGameObject, "LoadingResource", true);
		detectGameObject.name = "Detecter [" + healthBar.name + "]";
		// Until the intro camera has started once, the bar stays off the "NGUI" layer;
		// OnIntroCameraFinished moves it there later and removes itself from the event.
		if (IntroCameraController.Instance.IsStartOnce)
		{
			UIlayerSettingHelper.SettingLayer(healthGameObject, "NGUI", true);
		}
		else
		{
			IntroCameraController.Instance.IntroLastEndEvent += OnIntroCameraFinished;
		}
		// The main player's own bar returns here without SetTweener, so Tweener stays null and
		// both trigger handlers return at their null check.
		if (component is OBDATEC.MainPlayerInfoComponent)
		{
			this.enabled = false;
			return;
		}
		SphereCollider sphere = null;
		sphere = detectGameObject.GetComponent<SphereCollider>();
		// An existing SphereCollider is reused, so a second Init does not stack colliders; its
		// radius is reset to sideLength each time before ResizeRadius.
		sphere = sphere == null ? detectGameObject.AddComponent<SphereCollider>() : sphere;
		sphere.center = Vector3.zero;
		sphere.radius = sideLength;
		ResizeRadius(component, sphere);
		SetTweener(healthBar, healthGameObject);
		SetInterActiveOrderController(transform.parent);
		// The bar starts fully transparent; the TweenAlpha from SetTweener raises it from 0 to 1
		// when Play(true) runs.
		healthBar.Alpha = 0;
		detectGameObject.SetActive(true);
	}

	void OnDestroy()
	{
		// Removes the handler if the object is destroyed before the intro's last-end event has
		// fired.
		IntroCameraController.Instance.IntroLastEndEvent -= OnIntroCameraFinished;
	}

	void OnIntroCameraFinished()
	{
		IntroCameraController.Instance.IntroLastEndEvent -= OnIntroCameraFinished;
		UIlayerSettingHelper.SettingLayer(_bloodInstance.gameObject, "NGUI", true);
	}

	void ResizeRadius(OBDATEC.PlayerInfoComponent component, SphereCollider sphere)
	{
		// Only mobs whose MobID has a MobMainData entry are resized; every other component keeps
		// sideLength.
		if (component is OBDATEC.MobInfoComponent)
		{
			OBDATEC.ClientPlugin.MobInfo info = component.Info as OBDATEC.ClientPlugin.MobInfo;
			if (info != null)
			{
				if (OBDATEC.Common.BaseData<int, OBDATEC.Common.MobMainData>.Data.ContainsKey((int)info.MobID))
				{
					OBDATEC.Common.MobMainData data = OBDATEC.Common.BaseData<int, OBDATEC.Common.MobMainData>.Data[(int)info.MobID];
					if (data.Scale != 0)
					{
						float amount = data.Scale;
						float divisor = OBDATEC.Common.Const.PERCENTBASE;
						// Example: a Scale equal to PERCENTBASE gives factor 2, so a radius of 6
						// becomes 3; a Scale of zero is skipped above and leaves the radius
						// unchanged.
						float factor = amount / divisor + 1;
						float radius = sphere.radius;
						float resized = radius / factor;
						sphere.radius = resized;
					}
				}
			}
		}
	}

	void SetTweener(OBDATEC.UIBaseBar bloodBar, GameObject bloodObject)
	{
		// Setup runs only while no tween is stored, so later Init calls keep the first tween
		// settings.
		if (Tweener == null)
		{
			Tweener = bloodObject.GetComponent<UIPlayTween>();
			Tweener = Tweener == null ? bloodObject.AddComponent<UIPlayTween>() : Tweener;
			Tweener.tweenTarget = bloodObject;
			// With OnActivate, EnableThenPlay and DisableAfterReverse, Play(true) activates the
			// bar and fades it in, and Play(false) fades it out and then deactivates it.
			Tweener.trigger = AnimationOrTween.Trigger.OnActivate;
			Tweener.ifDisabledOnPlay = AnimationOrTween.EnableCondition.EnableThenPlay;
			Tweener.disableWhenFinished = AnimationOrTween.DisableCondition.DisableAfterReverse;
			TweenAlpha alpha = null;
			alpha = bloodObject.GetComponent<TweenAlpha>();
			alpha = alpha == null ? bloodObject.AddComponent<TweenAlpha>() : alpha;
			alpha.duration = 0.5f;
			alpha.from = 0;
			alpha.to = 1;
		}
	}

	void SetInterActiveOrderController(Transform bloodParentTrans)
	{
		if (bloodParentTrans == null)
		{
			Debug.LogError("[UITargetBarController.SetInterActiveOrderController] bloodParentTrans is null, gameObject name is [" + gameObject.name + "]");
			return;
		}
		// A mob parent takes precedence: once it has a MobInfoComponent, the MenuToggle branch is
		// never tried, even when ObjCtrl lacks the bit.
		OBDATEC.MobInfoComponent mobInfoComponent = bloodParentTrans.GetComponent<OBDATEC.MobInfoComponent>();
		MenuToggle toggle = bloodParentTrans.GetComponent<MenuToggle>();
		OBDATEC.CityTeleportPoint tele = bloodParentTrans.GetComponent<OBDATEC.CityTeleportPoint>();

		if (mobInfoComponent != null)
		{
			OBDATEC.ClientPlugin.MobInfo mobInfo = mobInfoComponent.Info as OBDATEC.ClientPlugin.MobInfo;
			if (mobInfo != null)
			{
				if (OBDATEC.Common.BaseData<int, OBDATEC.Common.MobMainData>.Data.ContainsKey(mobInfo.MobID))
				{
					OBDATEC.Common.MobMainData mobMainData = OBDATEC.Common.BaseData<int, OBDATEC.Common.MobMainData>.Data[mobInfo.MobID];
					// Adds the order controller only when ObjCtrl has the bit with value 32 set;
					// ObjCtrl 40 (32 + 8) qualifies, 8 does not.
					if ((mobMainData.ObjCtrl & 32) != 0)
					{
						base.gameObject.AddComponent<UIInterActiveOrderController>();
					}
				}
			}
		}
		else if (toggle != null && tele == null)
		{
			// A parent with a MenuToggle but no CityTeleportPoint gets an order controller wired
			// to that toggle; a teleport point gets none.
			UIInterActiveOrderController order = base.gameObject.AddComponent<UIInterActiveOrderController>();
			order.NPCMenuToggle = toggle;
		}
	}

	void OnTriggerStay(Collider enter)
	{
		UIPlayTween tween = Tweener;
		if (enter == null || tween == null)
		{
			return;
		}

		// An off-camera owner deactivates the bar directly instead of fading it, whichever
		// collider triggered the call.
		if (!RenderOwner.IsVisibleFrom(MainCamera))
		{
			HealthInstance.SetActive(false);
			return;
		}


		if (enter.name == _sensorName)
		{
			// y is zeroed so only horizontal separation counts. Example: an offset of (2, 5, 2)
			// becomes (2, 0, 2), squared length 8, which is at most 10, so the bar fades out.
			Vector3 distanceVect = BloodParentTrans.position - MainCameraTrans.position;
			distanceVect.y = 0;
			if (distanceVect.sqrMagnitude <= _minDistanceCamera)
			{
				tween.Play(false);
				return;
			}
			// This runs on every physics step while the sensor stays inside, so the bar keeps
			// following the distance rule.
			tween.Play(true);
		}
	}

	void OnTriggerExit(Collider enter)
	{
		UIPlayTween tween = Tweener;
		if (enter == null || tween == null)
		{
			return;
		}

		if (!RenderOwner.IsVisibleFrom(MainCamera))
		{
			HealthInstance.SetActive(false);
			return;
		}

		if (enter.name == _sensorName)
		{
			// Leaving the sphere fades the bar out, provided the owner is still visible from the
			// camera.
			Tweener.Play(false);
		}
	}
}
