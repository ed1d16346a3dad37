/*
 * Fades out this object's renderer as the main camera approaches and hides it when the camera
 * comes closer still. Setup finds the renderer and camera, Start disables the component if either
 * is missing, and Update picks hidden, partial or full alpha from the distance each frame.
 */
namespace Zenlebex.Framework {
	using Logging;
	using UnityEngine;
	
	[RequireComponent(typeof(Renderer))]
	public class CloseFadeCameraController : MonoBehaviour {
	#region field
		public Renderer Renderer;
		
		private Transform _cameraTargetPosition;
		private Transform _cameraPosition;
		
		/// <summary>
		/// 淡出開始距離
		/// </summary>
		private float _fadeDistance = 2f;
		/// <summary>
		/// 隱藏距離
		/// </summary>
		private float _hideDistance = 1f;
	#endregion
	
	#region method
		/// <summary>
		/// 重設預設數據
		/// </summary>
		private void Reset() {
			// Unity calls Reset when the component is added or reset in the editor, so the
			// references get filled in outside play mode.
			this.Setup();
		}
		
		/// <summary>
		/// 初始化
		/// </summary>
		private void Setup() {
			this._cameraTargetPosition = this.transform;

			if(this.Renderer == null) {
				this.Renderer = this.GetComponent<Renderer>();
			}
			
			if(this._cameraPosition == null) {
				if(Camera.main != null) {
					this._cameraPosition = Camera.main.transform;
				}
				else if(IntroCameraController.Instance.MainCamera != null) {
					this._cameraPosition = IntroCameraController.Instance.MainCamera.transform;
				}
			}
		}
		
		private void Start () {
			this.Setup();
		
			if(this.Renderer == null) {
				CommonLogger.Error("[CloseFadeCameraController.Start]No renderer assigned. Please correct and restart.");
				this.enabled = false; 
				return;
			}

			if(this._cameraPosition == null) {
				CommonLogger.Error("[CloseFadeCameraController.Start]No camera assigned. Please correct and restart.");
				this.enabled = false; 
				return;
			}
		}

		private void Update () {
			float distance = (this._cameraTargetPosition.transform.position - this._cameraPosition.position).magnitude;
			
			if(distance < this._hideDistance) {
				this.Renderer.enabled = false;
			} else if(distance < this._fadeDistance) {
				// Alpha rises linearly from 0 at _hideDistance to 1 at _fadeDistance: a distance
				// of 1.5 gives 1 - (2 - 1.5) / (2 - 1) = 0.5.
				float alpha = 1f - (this._fadeDistance - distance) / (this._fadeDistance - this._hideDistance);
				this.SetRenderAlpha(alpha);
			} else {
				this.SetRenderAlpha(1f);
			}
		}
		
		private void SetRenderAlpha(float alpha) {
			// Re-enables the renderer in case an earlier frame hid it.
			this.Renderer.enabled = true;
			// The color is written only when the alpha differs from the current one.
			if(this.Renderer.material.color.a != alpha) {
				this.Renderer.material.color = new Color(this.Renderer.material.color.r, this.Renderer.material.color.g, this.Renderer.material.color.b, alpha);
			}
		}
	#endregion
	}
}
