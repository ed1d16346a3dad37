/*
 * Swings the camera horizontally around the character until it sits behind the character's facing,
 * but only after the character has moved from where the camera last settled. Zoom, axis and
 * back-behind input are ignored.
 */
namespace Zenlebex.Framework {
	using UnityEngine;

	public class FollowCameraController : BaseCameraController {
	#region field
		private const float _movementThreshold = 0.1f;
		private const float _rotationThreshold = 0.1f;
		private const float _groundedDistance = 0.5f;	//接地距離
		
		/// <summary>
		/// 已上一次靜止位置
		/// </summary>
		private Vector3 _lastStationaryPosition;
		
		/// <summary>
		/// 鏡頭自動修正速度
		/// </summary>
		public float FollowUpdateSpeed = 10f;
	#endregion
	
	#region method
		/// <summary>
		/// 更新縮放
		/// </summary>
		/// <param name="zoom"></param>
		protected override void OnUpdateZoom (float zoom) {
		}
		
		/// <summary>
		/// 更新視角
		/// </summary>
		/// <param name="axis"></param>
		protected override void OnUpdateAxis (Vector2 axis) {
		}
		
		/// <summary>
		/// 視角回到人物正後方
		/// </summary>
		protected override void OnBackBehind () {
		}
		
		private void Start() {
			this.Init();
			this._lastStationaryPosition = this.transform.position;
		}
		
		private void Update() {
		}
		
		private void LateUpdate () {
			Vector3 lookDirection = this.transform.position - this._lastStationaryPosition;
			Vector2 upVector = new Vector2(lookDirection.x, lookDirection.z);
			// Only x and z movement counts: more than 0.1 units since the last stationary position
			// starts a correction.
			if (upVector.magnitude > _movementThreshold) {
				this.FollowUpdate();
			}
		}

		private void OnDisable() {
			this.Release();
		}

		private void FollowUpdate () {
			Vector3 lookDir = this.transform.position - this._camera.transform.position;
			lookDir = new Vector3(lookDir.x, 0, lookDir.z);
			
			float angle = Vector3.Angle(lookDir, this.transform.forward);
			// Within 0.1 degrees of behind, the current position becomes stationary, so
			// corrections stop until the character moves again.
			if(angle < _rotationThreshold) {	//如果小於靜止距離, 那就修正 _lastStationaryPosition
				this._lastStationaryPosition = this.transform.position;
			}
			// A 30 degree gap at speed 10 and 0.02 seconds per frame turns 6 degrees this frame.
			angle *= this.FollowUpdateSpeed * Time.deltaTime;
			
			if(Vector3.Angle(lookDir, this.transform.right) < Vector3.Angle(lookDir, this.transform.right * -1)) {
				angle *= -1;
			}
			
			this.RotateAround(this.transform.position, Vector3.up, angle);
		}
	#endregion
	}
}
