/*
 * Moves a camera through a list of camera states, using the UITweener factor as the interpolation
 * value of each segment. Init picks the states for an index, takes the main camera's current pose
 * as the start and restarts the tween. Each OnUpdate places the camera between the previous pose
 * and the current state according to the target style. When a segment ends, OnNext makes that
 * state the new start, loads the next duration and restarts, setting IsFinished after the last
 * state.
 */
namespace OBDATEC.Common {
	using Zenlebex.Framework.Logging;
	using UnityEngine;
	
	public sealed class InGameCameraController : UITweener {
	#region field
		private Transform _trans;
		private Transform _follow;
		private Transform _lookAt;
		
		/// <summary>
		/// Start pose of the current segment: the camera's pose at Init, then each reached state's
		/// Position and Rotation.
		/// </summary>
		private Vector3 _prevPos;
		private Quaternion _prevRot;
		
		private InGameCameraData cameraData;
		
		private int _current;
	#endregion
	
	#region property
		public bool IsFinished { get; set; }
	#endregion
	
	#region method
		public static InGameCameraController Begin(GameObject go, float d) {
			InGameCameraController comp = UITweener.Begin<InGameCameraController>(go, d);
			return comp;
		}
		
		public void Init(int index, Transform follow, Transform lookAt) {
			this.IsFinished = false;
			this.cameraData = null;
			
			this._follow = follow;
			this._lookAt = lookAt;
			this._current = 0;
			
			if(BaseData<int, InGameCameraData>.Data.ContainsKey(index)) {
				this.cameraData = BaseData<int, InGameCameraData>.Data[index];
				// Duration comes from the current state, so each segment can last a different
				// time.
				this.duration = this.cameraData.CameraStateList[this._current].Duration;
			} else {
				// With no data for the index, cameraData stays null, OnUpdate and OnNext do
				// nothing and IsFinished stays false.
				CommonLogger.Error("[InGameCameraController.Init]Index : " + index + " Error!!!");
			}
			if(Camera.main != null) {
				this._trans = Camera.main.transform;
			}
			else if(IntroCameraController.Instance.MainCamera != null) {
				this._trans = IntroCameraController.Instance.MainCamera.transform;
			}
			
			this._prevPos = this._trans.position;
			this._prevRot = this._trans.rotation;
			this.ResetToBeginning();
		}
		
		protected override void Start() {
			base.Start();
			
			this.style = UITweener.Style.Once;
			// The tween follows Time.timeScale, so a slowed game also slows the camera.
			this.ignoreTimeScale = false;
		}
		
		protected override void OnUpdate(float factor, bool isFinished) {
			// Look styles aim at _lookAt instead of interpolating rotation; Follow styles treat
			// the state position as an offset from _follow.
			if(this.cameraData != null && this._current < this.cameraData.CameraStateList.Count) {
				if(this.cameraData.CameraTargetStyle == InGameCameraData.TargetStyle.None) {
					this.LerpPosition(factor);
					this.LerpRotation(factor);
				} else if(this.cameraData.CameraTargetStyle == InGameCameraData.TargetStyle.Look) {
					this.LerpPosition(factor);
					this.LookPosition();
				} else if(this.cameraData.CameraTargetStyle == InGameCameraData.TargetStyle.Follow) {
					this.FollowPosition(factor);
					this.LerpRotation(factor);
				} else if(this.cameraData.CameraTargetStyle == InGameCameraData.TargetStyle.FollowAndLook) {
					this.FollowPosition(factor);
					this.LookPosition();
				}
			}
			
			if(isFinished) {
				this.OnNext();
			}
		}
		
		private void OnNext() {
			if(this.cameraData != null && this._current < this.cameraData.CameraStateList.Count) {
				this._prevPos = this.cameraData.CameraStateList[this._current].Position;
				this._prevRot = this.cameraData.CameraStateList[this._current].Rotation;
				this._current++;
				// After the last state the tween is not restarted, so the camera stays where the
				// final segment left it.
				if(this._current >= this.cameraData.CameraStateList.Count) {
					this.IsFinished = true;
				} else {
					this.duration = this.cameraData.CameraStateList[this._current].Duration;
					this.ResetToBeginning();
				}
			}
		}
		
		private void LerpPosition(float factor) {
			this._trans.position = Vector3.Lerp(this._prevPos, this.cameraData.CameraStateList[this._current].Position, factor);
		}
		
		private void LerpRotation(float factor) {
			this._trans.rotation = Quaternion.Lerp(this._prevRot, this.cameraData.CameraStateList[this._current].Rotation, factor);
		}
		
		private void LookPosition() {
			if(this._lookAt != null) {
				this._trans.LookAt(this._lookAt.position);
			}
		}
		
		private void FollowPosition(float factor) {
			Vector3 pos = Vector3.Lerp(this._prevPos, this.cameraData.CameraStateList[this._current].Position, factor);
			if(this._follow != null) {
				// Example: an interpolated offset of (0, 2, -5) with _follow at (10, 0, 10) puts
				// the camera at (10, 2, 5).
				pos += this._follow.position;
			}
			
			this._trans.position = pos;
		}
	#endregion
	}
}
