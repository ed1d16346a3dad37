/*
 * Applies one speed factor to every particle system under the object, inactive ones included, and
 * to the Animator on the object itself.
 */
using UnityEngine;

namespace OBDATEC
{
	public class GachaSpeedController : MonoBehaviour
	{
		[SerializeField]
		private ParticleSystem[] _particleSystems ;
		public void SetUpSpeedControll( float speedRate)
		{
			_particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>(true);
			for(int i =0; i < _particleSystems.Length; i++)
			{
				_particleSystems[i].playbackSpeed = speedRate;
			}
			gameObject.GetComponent<Animator>().speed = speedRate;
		}
	}
}
