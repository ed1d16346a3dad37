/*
 * Shows a timed area-of-effect marker and removes it when its time runs out. SetTime, SetEffect
 * and SetSkill must all be called before the first Update, because Update reads _effect and _skill
 * directly. Each frame Update lowers the remaining time and shows the effect once that time falls
 * to the active duration. While the effect is shown, Update tests whether the main player stands
 * inside the skill's sector, rectangle or circle, and if so marks the player as surprised and
 * plays a hint sound. At zero the object leaves the owner's RangeEffectCountDownList, returns the
 * effect to the "Effect" pool if it is active, and destroys itself.
 */
using UnityEngine;

using OBDATEC;

public class CountDownDestroy : MonoBehaviour {
		/// <summary>
		/// _totalTime counts down from delay plus active time; _surviveTime is the remaining time
		/// at which the effect becomes visible.
		/// </summary>
		private float _totalTime;
		private float _surviveTime;
		private GameObject _effect;
		public OBDATEC.PlayerInfoComponent InfoComponent { get; set; }

		/// <summary>
		/// Set the first time the effect is shown, so activation happens once and the range test
		/// runs only after it.
		/// </summary>
		private bool _isCalInSide = false;

		private OBDATEC.Common.SkillMainData _skill;
		private Vector3 _skillPos;

		/// <summary>
		/// Example: SetTime(2, 0.5) gives _totalTime 2.5 and _surviveTime 2, so the effect appears
		/// after 0.5 s and the object is destroyed 2 s after that.
		/// </summary>
		public void SetTime (float time, float delay)
		{
				_totalTime = time + delay;
				_surviveTime = time;
		}

		public void SetEffect (GameObject effect)
		{
				_effect = effect;
		}

		public void SetSkill (OBDATEC.Common.SkillMainData skill, Vector3 skillPos)
		{
				_skill = skill;
				_skillPos = skillPos;
		}

		/// <summary>
		/// Returns the effect to the pool and destroys the object at once, without the list removal
		/// that Update performs on expiry.
		/// </summary>
		public void DestroyImmediately ()
		{
				PoolHelper.Despawn ("Effect", _effect);
				DestroyImmediate (this.gameObject);
		}

		void Update ()
		{
				_totalTime -= Time.deltaTime;
				if (_totalTime <= _surviveTime && !_isCalInSide) {
						_effect.SetActive (true);
						_isCalInSide = true;
				}

				if (_totalTime <= 0) {
						// The owner's list is updated before the object is destroyed, so that list
						// never keeps an entry for a destroyed component.
						if (InfoComponent != null)
								InfoComponent.RangeEffectCountDownList.Remove (this);
						if (_effect.activeSelf) {
								PoolHelper.Despawn ("Effect", _effect);
						}
						DestroyImmediate (this.gameObject);
				} else {
						// Without an owner transform the countdown keeps running, but the range
						// test is skipped because every shape test reads the owner's position.
						if (InfoComponent == null || InfoComponent.transform == null)
								return;

						if (_isCalInSide && _effect != null && OBDATEC.MainPlayerInfoComponent.Current != null) {
								bool enter = false;
								switch (_skill.SpreadShape) {
								case OBDATEC.Common.SkillSpreadShape.Sector:
										enter = IsInSector ();
										break;
								case OBDATEC.Common.SkillSpreadShape.Rectangle:
										enter = IsInRectangle ();
										break;
								case OBDATEC.Common.SkillSpreadShape.Circle:
										enter = IsInCircle ();
										break;
								}

								// The sound plays only while the player is not already flagged, so
								// it does not repeat every frame while the flag stays set.
								if (enter && !MainPlayerInfoComponent.Current.IsSurprise ()) {
										MainPlayerInfoComponent.Current.SetSurprise (true);
										AudioPrefabController.Instance.PlayAudio ("S_Char_Inrange_hint_1", AudioPrefabController.AudioType.Sound,false);
								}
						}

				}
		}

		private bool IsInSector ()
		{
	
				// Turns the owner's yaw (degrees, clockwise from +z) into a math angle in radians
				// measured from +x, so (cos, sin) is the facing direction in the x/z plane.
				float angle = Mathf.PI / 2 - InfoComponent.transform.eulerAngles.y * Mathf.PI / 180;
				float npcAngleCos = Mathf.Cos (angle);
				float npcAngleSin = Mathf.Sin (angle);
		
				float realX = MainPlayerInfoComponent.Current.transform.position.x - InfoComponent.transform.position.x;
				float realY = MainPlayerInfoComponent.Current.transform.position.z - InfoComponent.transform.position.z;
				// relX projects the player's offset onto the facing direction, so the player must
				// be in front of the owner and no farther than the range in
				// FindParam(SpreadParam1).
				float relX = npcAngleSin * realY + npcAngleCos * realX;
		
				if (relX >= 0 && relX <= Common.SkillCommon.FindParam (_skill.SpreadParam1)) {
						float temp;
						// Converts the offset direction into the same clockwise-from-+z degrees as
						// eulerAngles.y, shifted into 0..360, with values within 1 degree of 0
						// snapped to 0.
						temp = -(Mathf.Atan2 (realY, realX) * 180 / Mathf.PI - 90);

						if (temp < 0) {
								temp = 360 + temp;
						}
						if (Mathf.Abs (temp) < 1) {
								temp = 0;
						}

						// The three tests compare against yaw, yaw+360 and yaw-360 to handle
						// wrap-around. Example: yaw 350 and width 40 give 330..370, which misses
						// temp 5, but the yaw-360 window of -30..10 contains it.
						if (InfoComponent.transform.eulerAngles.y - _skill.SpreadParam2 / 2 <= temp && temp <= InfoComponent.transform.eulerAngles.y + _skill.SpreadParam2 / 2) {
								return true;
						}
						if (InfoComponent.transform.eulerAngles.y + 360 - _skill.SpreadParam2 / 2 <= temp && temp <= InfoComponent.transform.eulerAngles.y + 360 + _skill.SpreadParam2 / 2) {
								return true;
						}
						if (InfoComponent.transform.eulerAngles.y - 360 - _skill.SpreadParam2 / 2 <= temp && temp <= InfoComponent.transform.eulerAngles.y - 360 + _skill.SpreadParam2 / 2) {
								return true;
						}
						// Outside the arc, a mob owner still counts as a hit when the player is
						// within ActorInfo.Size of it; any other owner gets false.
						OBDATEC.ClientPlugin.MobInfo ai = InfoComponent.Info as OBDATEC.ClientPlugin.MobInfo;
			
						if (ai == null) {//人型
								return false;
						}
						if (ai.ActorInfo.Size >= Vector3.Distance (InfoComponent.Info.Position, MainPlayerInfoComponent.Current.Info.Position)) {
								return true;
						}
				}
				return false;
		}

		private bool IsInRectangle ()
		{
				// The rectangle's long axis points from the caster toward the skill position.
				Vector3 faceDir = (_skillPos - InfoComponent.transform.position).normalized;
				Vector3 spreadPivot = _skillPos;

				if (_skill.SpreadPoint == OBDATEC.Common.SkillSpreadPoint.Target) {
						// For Target, the pivot moves back by half the length, so the rectangle is
						// centred on the target point; for Self it starts at the caster; any other
						// case starts at _skillPos.
						spreadPivot = _skillPos - faceDir * (Common.SkillCommon.FindParam (_skill.SpreadParam1) / 2);
				} else if (_skill.SpreadPoint == OBDATEC.Common.SkillSpreadPoint.Self) {
						spreadPivot = InfoComponent.transform.position;
				}

				float angle = Mathf.Atan2 (faceDir.z, faceDir.x);
				float npcAngleCos = Mathf.Cos (angle);
				float npcAngleSin = Mathf.Sin (angle);

				float realX = MainPlayerInfoComponent.Current.transform.position.x - spreadPivot.x;
				float realY = MainPlayerInfoComponent.Current.transform.position.z - spreadPivot.z;

				// relY is the sideways distance from the axis and relX the distance along it; relY
				// is then made positive, so SpreadParam2 limits each side.
				float relY = npcAngleSin * realX - npcAngleCos * realY;
				float relX = npcAngleSin * realY + npcAngleCos * realX;

				if (relY < 0) {
						relY = -relY;
				}

				//左右范围
				if (relX >= 0 && relX <= Common.SkillCommon.FindParam (_skill.SpreadParam1) && relY < _skill.SpreadParam2) {
						return true;
				}

				return false;
		}

		private bool IsInCircle ()
		{
				if (_skill.SpreadPoint == OBDATEC.Common.SkillSpreadPoint.Self) {
						// The radius is SpreadParam2 plus a 0.2 margin; a Self circle is centred
						// on the caster and a Target circle on the effect's position.
						if (Vector3.Distance (InfoComponent.transform.position, MainPlayerInfoComponent.Current.transform.position) > _skill.SpreadParam2 + 0.2f) {
								return false;
						}
				} else if (_skill.SpreadPoint == OBDATEC.Common.SkillSpreadPoint.Target) {
						if (Vector3.Distance (_effect.transform.position, MainPlayerInfoComponent.Current.transform.position) > _skill.SpreadParam2 + 0.2f) {
								return false;
						}					else 
						return true;
			
				}

				// Any spread point other than Self or Target counts as inside.
				return true;
		}
}
