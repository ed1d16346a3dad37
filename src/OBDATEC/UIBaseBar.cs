/*
 * Base for health bars drawn in the NGUI layer over characters in the world. Each bar follows an
 * owner Transform, projects an anchor from the world camera into the UI camera every frame, and
 * updates its slider when the owner's HP attributes change. Initialize must run before SetVisiable
 * and SetBloodBarPosition, because it fills the widgets, cameras and transform they use. It also
 * parents every bar under one shared object. HP changes flow from the owner's info object through
 * OnDataChange into ChangeStateRate, which leaves near-death handling to the subclass.
 */
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
	public abstract class UIBaseBar : MonoBehaviour
	{
		/// <summary>
		/// HP fraction at or below which SetNearDeathUIActive shows the near-death object; 0.6
		/// means 60 percent of max HP.
		/// </summary>
		protected const float _nearDeadEffectCondition = 0.6f;
		private const string _rootParam = "Root";
		private const string _headParam = "A_Icon";
		/// <summary>
		/// These two keys are used both to read the combat attribute dictionary and to filter
		/// OnDataChange events.
		/// </summary>
		private const string _hpcurParam = "HP_CUR";
		private const string _hpmaxParam = "HP_MAX";
		public	Vector3 BloodScale;
		public	UISlider CurBloodBar;
		public	UISlider NearDeathEffectBar;
		public	GameObject NearDeathObject;
		public	Transform NameGroup;
		/// <summary>
		/// Shared parent for every bar. The first Initialize creates it, and every call moves it
		/// under the skill UI root again.
		/// </summary>
		protected static GameObject _allBloodParent;
		protected string _destroyKey;
		protected Camera _worldCamera;
		protected Camera _uiCamera;
		protected UITargetBarController _detectController;
		/// <summary>
		/// Shared counter that gives each bar its own index for its name and detect controller; it
		/// is only ever incremented.
		/// </summary>
		private static int _bloodIndex;
		private UIPanel _barPanel;
		private UIWidget[] _widgets;
		private Transform _billboardRoot;
		private Transform _cameraTrans;
		private Transform _bloodTrans;
		private Transform _ownerTrans;
		private PlayerInfoComponent _infoComponent;
		private bool _isVisible;
		public abstract void SetExclamationIconActive(bool value);
		public abstract void SetTutorialMarkActive(bool value, bool isMarkOpen = true);
		public abstract void SetInteractiveIconActive(bool value);
		public abstract void SetPhantomTargetIconActive(bool value);
		public abstract void SetDisplayInfo(UINPCDisplayInfo info);
		public abstract void CheckNearDeadCondition(float sliderValue, PlayerInfoComponent infoComp);
		public abstract void TurnOn(Renderer render);

		public float HPrate { get { return _hprate; } }
        private float _hpratePrev = 1f;
		/// <summary>
		/// Stays at 1 until the first HP change is applied.
		/// </summary>
		private float _hprate = 1f;

		/// <summary>
		/// Write-only; needs Initialize to have found the UIPanel.
		/// </summary>
		public float Alpha { set { _barPanel.alpha = value; } }

		public UITargetBarController Detecter { get { return _detectController; } }
		protected Transform Owner { get { return _ownerTrans; } }
		protected PlayerInfoComponent InfoComponent { get { return _infoComponent; } }
		/// <summary>
		/// Returns current over max HP, so 300 of 1200 gives 0.25. A max of zero or less gives 0
		/// instead of a division by zero. A missing key makes the dictionary lookup throw.
		/// </summary>
		public static float GetBloodRate(System.Collections.Generic.Dictionary<string, int> attrCombat)
		{
			float curHp =attrCombat[_hpcurParam];
			float maxHp =attrCombat[_hpmaxParam];
			float stateRate = maxHp <= 0? 0: curHp / maxHp;

			return stateRate;
		}


		public static float GetMaxHP(System.Collections.Generic.Dictionary<string, int> attrCombat){
            var curHp =attrCombat[_hpmaxParam];
			return curHp;
		}
		public static float GetCurrentHP(System.Collections.Generic.Dictionary<string, int> attrCombat){
			var curHp =attrCombat[_hpcurParam];
			return curHp;
		}

		/// <summary>
		/// Active for fractions up to and including 0.6, so 0.6 shows the object and 0.61 hides it.
		/// </summary>
		public static void SetNearDeathUIActive(GameObject nearDeathObject, float curHPPersents)
		{
			nearDeathObject.SetActive(curHPPersents <= _nearDeadEffectCondition ? true : false);
		}

		public static void SetSilderValue(UISlider nearDeathBar, float curHPPersents)
		{
			nearDeathBar.value = curHPPersents;
		}

		public virtual void Release()
		{
			// Clears this bar's entry in the icon helper under the key set through SetDestroyKey.
			UINPCIconHelper.UpdateInstanceDict(_destroyKey, null);
		}

		/// <summary>
		/// Toggles each widget's enabled flag, not the GameObject, so Update keeps running and
		/// still checks the owner. The flag also gates the per-frame repositioning.
		/// </summary>
		public void SetVisiable(bool isVisible)
		{
			_isVisible = isVisible;
			foreach (var widget in _widgets) 
			{
				if (widget == null)
					continue;
				widget.enabled = isVisible;
			}
		}

		public void SetDetecterState(bool value)
		{
			if(_detectController)
				_detectController.gameObject.SetActive(value);
		}

		public void SetOwner(Transform owner, PlayerInfoComponent component) 
		{
			// A null owner hides and releases the bar at once and leaves the previous owner and
			// info component in place.
			if (owner == null) 
			{
				SetVisiable (false);
				Release ();
				return;
			}
			_ownerTrans = owner;
			_infoComponent = component;
		}

		protected virtual void ChangeStateRate(ICharacterBase info)
		{
			// Keeps the slider's old value, then recomputes the fraction from the final combat
			// attributes and pushes it to the slider.
			_hpratePrev = CurBloodBar.value;
			_hprate = GetBloodRate(info.CombatInfo.FinalAttrData);
			CurBloodBar.value = _hprate;
            CheckNearDeadCondition(_hprate, _infoComponent);
		}

		protected void SetDestroyKey(string key)
		{
			_destroyKey = key;
		}

		/// <summary>
		/// Removal uses the same OnDataChange method group that SetCurrentInfoAndDataChangeEvent
		/// added, so the delegates match; with no info attached it does nothing.
		/// </summary>
		protected void RemoveOnDataChangedEvent()
		{
			var comp = _infoComponent;
			if(comp == null || comp.Info == null)
				return;
			comp.Info.RemoveDataChangeEvent(OnDataChange);
		}

		protected void Initialize()
		{
			_worldCamera = IntroCameraController.Instance.GetCurrentMainCamera();
			_uiCamera = UICamera.mainCamera;
			_bloodTrans = transform;
			_bloodTrans.localPosition = Vector3.zero;
			_bloodTrans.localScale = BloodScale;
			_cameraTrans = _worldCamera.transform;
			_widgets = GetComponentsInChildren<UIWidget>(true);
			_barPanel = GetComponent<UIPanel> ();
			_allBloodParent = null == _allBloodParent ? new GameObject("Collection - Blood") : _allBloodParent;
			_allBloodParent.transform.SetParent(UIRootUISkillController.Instance.transform);
			_allBloodParent.transform.localScale = Vector3.one;
			_allBloodParent.transform.localPosition = Vector3.zero;
			transform.SetParent(_allBloodParent.transform);
			// Bars start hidden until a caller passes true to SetVisiable.
			SetVisiable(false);
		}

		/// <summary>
		/// Reuses a UITargetBarController found under the owner, or adds one on a new empty child
		/// at the owner's origin. The post-increment gives the first bar index 0. Owner must
		/// already be set, because its name is read.
		/// </summary>
		protected void SetBloodBarColliderController(PlayerInfoComponent component, Renderer render, float distance)
		{
			int bindIndex = _bloodIndex++;
			gameObject.name = "Blood [" + Owner.name + " - " + bindIndex + "]";
			var detectController = Owner.GetComponentInChildren<UITargetBarController>();
			if(detectController != null)
			{
				_detectController = detectController;
				_detectController.Init(bindIndex, component, render, this, distance);
			}
			else
			{
				var nullObj = new GameObject();
				var nullTrans = nullObj.transform;
				nullTrans.position = Vector3.zero;
				nullTrans.SetParent(Owner);
				nullTrans.localPosition = Vector3.zero;
				nullTrans.localScale = Vector3.one;
				_detectController = nullObj.AddComponent<UITargetBarController>();
				_detectController.Init(bindIndex, component, render, this, distance);
			}
		}

		protected void SetBloodBarPosition(Transform bloodTrans)
		{
			// The direct child named Root is the fallback anchor. A_Icon is searched for among
			// Root and all its descendants. Without Root the method returns and _billboardRoot
			// stays unset.
			var leader = bloodTrans.FindChild(_rootParam);
			if (leader == null)
				return;
			var list = leader.GetComponentsInChildren<Transform> ();
			for (int i = 0; i < list.Length; i++) {
				if (list [i].name.CompareTo (_headParam) == 0) {
					leader = list [i];
					leader.position = list [i].position;
					break;
				}
			}

			_bloodTrans.position = Get2DWorldPoint (_worldCamera, _uiCamera, leader.position);
			_billboardRoot = leader;
		}

		protected void SetCurrentInfoAndDataChangeEvent(PlayerInfoComponent infoComp)
		{
			if (infoComp == null)
				return;
			_infoComponent = infoComp;
			_infoComponent.Info.AddDataChangeEvent(OnDataChange);
		}

		/// <summary>
		/// Maps a world point to the main camera's viewport, then to the same viewport spot in the
		/// UI camera's world space, and zeroes z so the bar sits in the UI plane.
		/// </summary>
		private Vector3 Get2DWorldPoint(Camera main, Camera ui, Vector3 root)
		{
			var p1 = main.WorldToViewportPoint(root);
			p1 = ui.ViewportToWorldPoint(p1);
			p1.z = 0;
			return p1;
		}

		/// <summary>
		/// Only current and max HP events count. A missing info component hides the bar. After the
		/// slider update, a current HP of zero or below hides it, while a max HP change never does.
		/// </summary>
		private void OnDataChange(string type, int attackerID, int prevData, int afterData, bool isCrit, bool needShowDigit,bool ignoreHitTag, int healHP, int healSP)
		{
			if(type.CompareTo(_hpcurParam) == 0 || type.CompareTo(_hpmaxParam) == 0)
			{
				if (_infoComponent == null) 
				{
					SetVisiable (false);
					return;
				}
				if (_infoComponent.Info == null)
				{
					SetVisiable (false);
					return;
				}
				ChangeStateRate(_infoComponent.Info);
				if (afterData <= 0 && type.CompareTo(_hpmaxParam) != 0) 
				{
					SetVisiable (false);
					return;
				}
			}
		}
		private void Update()
		{
			// With no owner, the bar hides and releases again on every frame.
			if (_ownerTrans == null) 
			{
				SetVisiable (false);
				Release ();
				return;
			}
			if (_isVisible)
			{
				// _billboardRoot comes from SetBloodBarPosition, so it must be set before the bar
				// is made visible.
				_bloodTrans.position = Get2DWorldPoint(_worldCamera, _uiCamera, _billboardRoot.position);
				// Panel depth is minus the squared horizontal distance from camera to owner, so
				// nearer bars draw on top. For example, offsets of 3 and 4 on x and z give depth
				// -25.
				var depth = _cameraTrans.position - _ownerTrans.position;
				depth.y = 0;
				_barPanel.depth = (int)-depth.sqrMagnitude;
			}
		}
	}
}
