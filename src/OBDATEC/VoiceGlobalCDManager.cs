/*
 * Holds one shared voice cooldown for mobs and one for NPCs, creating its own GameObject on first
 * access to Instance. StartGlobalCD runs a coroutine that sets the matching field to 2 seconds and
 * back to 0 after the wait. IsGlobalCD reports whether that field is above zero, and every other
 * group never cools down.
 */
using System.Collections;
using UnityEngine;

namespace OBDATEC
{
	public class VoiceGlobalCDManager : MonoBehaviour
	{
		private const float GlobalCDTime = 2f;

		public float EnemyCD;

		public float FriendCD;

		private static VoiceGlobalCDManager _instance;

		public static VoiceGlobalCDManager Instance
		{
			get
			{
				if (!_instance)
				{
					GameObject gameObject = new GameObject(typeof(VoiceGlobalCDManager).ToString());
					_instance = gameObject.AddComponent<VoiceGlobalCDManager>();
				}
				return _instance;
			}
		}

		public bool IsGlobalCD(RelationType group)
		{
			switch (group)
			{
			case RelationType.Mob:
				return EnemyCD > 0f;
			case RelationType.NPC:
				return FriendCD > 0f;
			default:
				return false;
			}
		}

		public void StartGlobalCD(RelationType group)
		{
			switch (group)
			{
			case RelationType.Mob:
				StartCoroutine(CoolingDownEnemy(2f));
				break;
			case RelationType.NPC:
				StartCoroutine(CoolingDownFriend(2f));
				break;
			}
		}

		private IEnumerator CoolingDownEnemy(float timer)
		{
			// A cooldown that is already running is left alone, so repeated starts do not extend
			// it.
			if (EnemyCD <= 0f)
			{
				EnemyCD = timer;
				yield return new WaitForSeconds(EnemyCD);
				EnemyCD = 0f;
			}
			yield return null;
		}

		private IEnumerator CoolingDownFriend(float timer)
		{
			if (FriendCD <= 0f)
			{
				FriendCD = timer;
				yield return new WaitForSeconds(FriendCD);
				FriendCD = 0f;
			}
			yield return null;
		}
	}
}
