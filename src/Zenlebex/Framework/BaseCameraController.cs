/*
 * Base for character cameras: Init subscribes the subclass's zoom, axis and back-behind handlers
 * to the input manager's camera mediator and binds the main camera, and Release unsubscribes them.
 * Subclasses move the camera through RotateAround, which keeps its position in _cameraPosition.
 */
namespace Zenlebex.Framework {
	using UnityEngine;
	
	public abstract class BaseCameraController : MonoBehaviour {
	#region field
		protected Camera _camera;
		protected Vector3 _cameraPosition;
		protected Transform _cameraTransfrom;
		protected Transform _characterTransform;
		
		/// <summary>
		/// 鏡頭看的位置偏移值
		/// </summary>
		public Vector3 LookAtPositionOffset = new Vector3(-0.1f, 1.45f, 0f);
		/// <summary>
		/// 鏡頭Rotation歐拉角偏移值
		/// </summary>
		public Vector3 CameraPositionEulerOffset = new Vector3(22.5f, 12.5f, 0f);
		/// <summary>
		/// 鏡頭View Point 距離偏移
		/// </summary>
		public float CameraPositionDistanceOffset = 1f;
	#endregion
	
	#region property
		/// <summary>
		/// 攝影機相機位置
		/// </summary>
		public Vector3 CameraPosition {
			get {
				return this._cameraPosition;
			}
		}
	#endregion
		
	#region method
		/// <summary>
		/// 初始化
		/// </summary>
		public virtual void Init() {
			Singleton<UserInputManager>.Instance.CameraMediator.AddZoomEvent(this.OnUpdateZoom);
			Singleton<UserInputManager>.Instance.CameraMediator.AddAxisEvent(this.OnUpdateAxis);
			Singleton<UserInputManager>.Instance.CameraMediator.AddBackBehindEvent(this.OnBackBehind);

			// The camera is bound only while unset; IntroCameraController's camera is used when
			// Camera.main finds none, and either camera gets a 45 degree field of view.
			if(this._camera == null) {
				if(Camera.main != null) {
					this._camera = Camera.main;
					this._characterTransform = this.transform;
					this._cameraTransfrom = this._camera.transform;
					this._camera.fieldOfView = 45f;
				}
				else if(IntroCameraController.Instance.MainCamera != null) {
					this._camera = IntroCameraController.Instance.MainCamera;
					this._characterTransform = this.transform;
					this._cameraTransfrom = this._camera.transform;
					this._camera.fieldOfView = 45f;
				}
			}
		}
		
		/// <summary>
		/// 釋放處裡
		/// </summary>
		public virtual void Release() {
			// Skips unsubscribing when no UserInputManager instance exists.
			if(Singleton<UserInputManager>.IsExistInstance) {
				Singleton<UserInputManager>.Instance.CameraMediator.RemoveZoomEvent(this.OnUpdateZoom);
				Singleton<UserInputManager>.Instance.CameraMediator.RemoveAxisEvent(this.OnUpdateAxis);
				Singleton<UserInputManager>.Instance.CameraMediator.RemoveBackBehindEvent(this.OnBackBehind);
			}
		}
		
		protected virtual void RotateAround(Vector3 position, Vector3  right, float rotation) {
			// Moves the camera back to the stored position first, so other changes to its position
			// are discarded; it then rotates around the given position plus LookAtPositionOffset
			// and stores the result.
			this._camera.transform.position = this._cameraPosition;
			this._camera.transform.RotateAround(position + this.LookAtPositionOffset, right, rotation);
			this._cameraPosition = this._camera.transform.position;
		}
		
		/// <summary>
		/// 更新縮放
		/// </summary>
		/// <param name="zoom"></param>
		protected abstract void OnUpdateZoom(float zoom);
		/// <summary>
		/// 更新視角
		/// </summary>
		/// <param name="axis"></param>
		protected abstract void OnUpdateAxis(Vector2 axis);
		/// <summary>
		/// 視角回到人物正後方
		/// </summary>
		protected abstract void OnBackBehind();
	#endregion
	}
}
