/*
 * A pooled floating text label over a world object. Init sets the text and colour and picks the
 * target's Root/A_Icon child. It also fixes a world-space start point and an end point offset by
 * direct. Each LateUpdate advances a timer by RealTime.deltaTime and turns elapsed time into a
 * 0-to-1 factor. It places the label by projecting a world point through the world camera into
 * viewport space and back out through the UI camera. The label despawns itself once the factor
 * reaches 1.
 */
using UnityEngine;

namespace OBDATEC
{
	public class UIFloatingText : MonoBehaviour
	{
		public enum UpdateType : byte
		{
			Following,			// 每個LateUpdate要更新位置
			ProjectToScreen,	// 將世界座標投影成螢幕座標後就不更新
			None,				// 不需要移動
		}

		/// <summary>
		///	文字顏色
		/// </summary>
		public Color TextColor
		{
			get { return _uiLabel.color; }
			set { _uiLabel.color = value; }
		}

		/// <summary>
		/// 文字
		/// </summary>
		public string Text
		{
			get { return _uiLabel.text; }
			set { _uiLabel.text = value; }
		}

		/// <summary>
		/// 目標位置
		/// </summary>
		public GameObject Target
		{
			get { return _target; }
			set
			{
				_target = value;
				// Setting Target replaces the world camera chosen in Start or OnSpawned with the
				// camera for the target's layer.
				_worldCamera = NGUITools.FindCameraForLayer(_target.gameObject.layer);
			}
		}

		/// <summary>
		/// 字型
		/// </summary>
		public UIFont Font
		{
			get { return _uiLabel.bitmapFont; }
			set { _uiLabel.bitmapFont = value; }
		}

		/// <summary>
		/// 字型大小
		/// </summary>
		public Vector3 Size
		{
			get { return _uiLabel.transform.localScale; }
			set { _uiLabel.transform.localScale = value; }
		}

		private Transform _transfrom;
		private UILabel _uiLabel;
		private Camera _worldCamera;
		private Camera _uiCamera;

		private Vector3 _fromPos;
		private Vector3 _toPos;
		private float _invDuration;		// duration的倒數
		private float _current;			// Timer
		private float _factor;			// 線性因子

		private GameObject _target;
		/// <summary>
		/// Starts as ProjectToScreen, and nothing in this class changes it.
		/// </summary>
		private byte _updateType = (byte)UpdateType.ProjectToScreen;

		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="text">顯示文字</param>
		/// <param name="color">字體顏色</param>
		/// <param name="target">閃字目標</param>
		/// <param name="direct">特定方向</param>
		/// <param name="duration">持續時間</param>
		public void Init(string text, Color color, GameObject target, Vector3 direct, float duration)
		{
			// 變數
			Text = text;
			TextColor = color;
			Target = target.transform.FindChild("Root").FindChild("A_Icon").gameObject;

			_fromPos = Target.transform.position;
			_toPos = _fromPos + direct;

			// A non-positive duration is treated as 1 second. A duration of 2 gives 0.5, so the
			// factor reaches 1 after 2 seconds.
			if (duration > 0.0f) { _invDuration = 1f / duration; }
			else { _invDuration = 1f; }
		}

		/// <summary>
		/// 釋放自身
		/// </summary>
		public void Release()
		{
			PoolHelper.Despawn("CommonUI", gameObject);
		}

		#region 包覆函式

		private void Start()
		{
			_transfrom = this.transform;
			_uiLabel = this.GetComponent<UILabel>();
			_uiCamera = NGUITools.FindCameraForLayer(this.transform.gameObject.layer);
			// Prefers Camera.main and falls back to the intro camera when there is no main camera.
			if(Camera.main != null)
			{
				_worldCamera = Camera.main;
			}
			else if(IntroCameraController.Instance.MainCamera != null)
			{
				_worldCamera = IntroCameraController.Instance.MainCamera;
			}
		}

		private void OnSpawned()
		{
			_transfrom = this.transform;
			_uiLabel = this.GetComponent<UILabel>();
			_uiCamera = NGUITools.FindCameraForLayer(this.transform.gameObject.layer);
			if (Camera.main != null)
			{
				_worldCamera = Camera.main;
			}
			else if (IntroCameraController.Instance.MainCamera != null)
			{
				_worldCamera = IntroCameraController.Instance.MainCamera;
			}
			// The timer is reset so a reused label starts its motion from the beginning.
			_current = 0.0f;
			this.enabled = true;
		}

		private void OnDespawned()
		{
			this.enabled = false;
		}

		private void LateUpdate()
		{
			_current += RealTime.deltaTime;
			_factor = _current * _invDuration;

			// With None, the label stays put but still despawns on time.
			switch (_updateType)
			{
				case (byte)UpdateType.Following:
					Following();
					break;
				case (byte)UpdateType.ProjectToScreen:
					ProjectToScreen();
					break;
			}

			if (_factor >= 1.0f) { Release(); }
		}

		#endregion

		/// <summary>
		/// 跟隨目標移動
		/// </summary>
		private void Following()
		{
			var pos = _target.transform.position;
			pos = _worldCamera.WorldToViewportPoint(pos);
			pos = _uiCamera.ViewportToWorldPoint(pos);
			// Zeroing z keeps the label on the UI plane.
			pos.z = 0.0f;
			_transfrom.position = pos;
		}

		/// <summary>
		/// 投影到地圖上
		/// </summary>
		private void ProjectToScreen()
		{
			// This is a linear blend. At factor 0.25, the point is 75% of the start plus 25% of
			// the end offset.
			var pos = _fromPos * (1f - _factor) + _toPos * _factor;
			pos = _worldCamera.WorldToViewportPoint(pos);
			pos = _uiCamera.ViewportToWorldPoint(pos);
			pos.z = 0.0f;
			_transfrom.position = pos;
		}
	}
}
