/*
 * Shakes a transform by tweening its local position with iTween alternately to either side of
 * where it started, with each swing smaller than the last, then tweening it back; the stop helper
 * halts iTween on the object and sets it to a given position.
 */
namespace Zenlebex.Framework {
	using UnityEngine;
	using System.Collections;

	/// <summary>
	/// Coroutine helpers that shake a transform around its local position.
	/// </summary>
	public static class ShakeCoroutine {

		public static IEnumerator StartShakePosition(this Transform transform, Vector3 amount, float duration, int times, float delay){
			// Captured before the delay, so the last tween returns here even if the object moved
			// meanwhile.
			var originPosition = transform.localPosition;
			yield return new WaitForSeconds(delay);

			var loopTime = duration / times;
			for (int i = times; i > 0; --i) {
				// Shrinks quadratically: with times 4 the offsets are 16/16, 9/16, 4/16 and 1/16
				// of amount, even i adding and odd i subtracting.
				var factor = amount* (i*i) /(times * times);
				if(i%2==0){
					iTween.MoveTo(transform.gameObject,iTween.Hash("position", originPosition + factor, "islocal", true, "time", loopTime));
				}else{
					iTween.MoveTo(transform.gameObject,iTween.Hash("position", originPosition - factor, "islocal", true, "time", loopTime));
				}
				yield return new WaitForSeconds(loopTime);
			}
			// Takes one extra loopTime, so the whole run is delay plus duration plus loopTime.
			iTween.MoveTo(transform.gameObject,iTween.Hash("position", originPosition , "islocal", true, "time", loopTime));
			yield return new WaitForSeconds(loopTime);
		}

		public static void StopShakePosition(this Transform transofrm, Vector3 origionPosition){
			iTween.Stop(transofrm.gameObject);
			transofrm.localPosition = origionPosition;
		}
	}
}
