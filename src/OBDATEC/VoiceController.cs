/*
 * Plays character voice lines and decides when they may play. Awake sets a voice ID and a faction
 * group, either from the NPCVoiceData table, keyed by the start of the object name, or from
 * attached player info; without either, the component is disabled. Play checks per-voice
 * cooldowns, priority, whether the player is alive, and a faction-wide cooldown held by
 * VoiceGlobalCDManager. StartPlaying then builds an event name such as AO_Male_03_Greet_02 and
 * hands it to AudioPrefabController. Static helpers build event names and pick serials so that the
 * same serial is not picked three times in a row for one voice ID and voice.
 */
using Common;
using Zenlebex.Framework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

namespace OBDATEC
{
	public class VoiceController : MonoBehaviour
	{
		public enum Priority
		{
			None,
			Low,
			High
		}

		public enum Voice
		{
			None,
			Cast,
			Skill_0,
			Skill_1,
			Skill_2,
			Skill_3,
			Skill_4,
			Skill_5,
			Skill_6,
			Skill_7,
			Skill_8,
			Dmg_Less,
			Dmg_Huge,
			Stun,
			Dead,
			Awake,
			Emotion_01,
			Emotion_02,
			Emotion_03,
			Emotion_04,
			Emotion_05,
			Emotion_06,
			MissionStart,
			MissionEnd,
			Weapon,
			Savior,
			AncientAwake,
			First,
			Common,
			Greet,
			Business,
			Bye,
			Special,
			LoginBonus,
			Tutorial
		}

		private const float ConstCDTime = 3f;

		private const int NumberStringLength = 2;

		private const string CommonPrefix = "AO_";

		private const string MalePrefix = "Male_";

		private const string FemalePrefix = "Female_";

		private const string NpcPrefix = "NPC_";

		private const string StaffPrefix = "Staff_";

		private const string VoiceNotFound = "NotFound";

		/// <summary>
		/// Shared by all instances; holds the last stoppable StaticPlay event so the next
		/// StaticPlay can stop it.
		/// </summary>
		private static string _lastPlay = string.Empty;

		private Voice _currentVoice;

		private Priority _currentPriority;

		private string _currentPlay = string.Empty;

		/// <summary>
		/// Seconds left on each low-priority voice's own cooldown; Update counts these down and
		/// drops each entry once it falls below zero. _keyList mirrors the keys so Update can
		/// iterate while changing values.
		/// </summary>
		private Dictionary<Voice, float> _cdtimeDic = new Dictionary<Voice, float>();

		private PlayerInfoComponent _master;

		private ICharacterBase _masterInfo;

		/// <summary>
		/// Player by default; VoiceGlobalCDManager ignores this group, so a player voice never
		/// waits on or starts a global cooldown.
		/// </summary>
		private RelationType _group = RelationType.Player;

		private int _voiceID;

		private int _weapon;

		private int _career = 1;

		private List<Voice> _keyList = new List<Voice>();

		private List<Voice> _removeList = new List<Voice>();

		/// <summary>
		/// Per voice ID and voice, the last two serials picked, shared across instances and read by
		/// IsAlreadyTwice.
		/// </summary>
		private static Dictionary<int, Dictionary<Voice, Queue<int>>> _totalRandomResultRecords = new Dictionary<int, Dictionary<Voice, Queue<int>>>();

		public string CurrentPlay => _currentPlay;

		public Voice CurrentVoice => _currentVoice;

		public int VoiceID => _voiceID;

		public static string GetVoiceEventName(Voice voice, PlayerGender gender, int faceStyle, int career, int weapon = 0, int param = 0)
		{
			// Male (nonzero gender) maps to 1xx and female to 2xx, plus faceStyle + 1: a male with
			// face 2 gives 103.
			int voiceID = ((gender != 0) ? 100 : 200) + (faceStyle + 1);
			return GetVoiceEventName(voice, voiceID, career, weapon, param);
		}

		public static string GetVoiceEventName(Voice voice, int voiceID, int career, int weapon = 0, int param = 0)
		{
			string voicePrefix = GetVoicePrefix(voiceID);
			switch (voice)
			{
			case Voice.Cast:
			{
				// Cast always appends a two-digit param: param 5 gives AO_Male_03_Cast_05.
				string paramString = param.ToString().PadLeft(2, '0');
				return voicePrefix + voice.ToString() + "_" + paramString;
			}
			case Voice.Skill_0:
				// Weapon and param are joined as digits: weapon 2 and param 1 give Skill_0_21.
				return voicePrefix + voice.ToString() + "_" + weapon + param;
			default:
				if (param != 0)
				{
					string paramString = param.ToString().PadLeft(2, '0');
					return voicePrefix + voice.ToString() + "_" + paramString;
				}
				// With no param, a random serial is chosen, or "0" when no serial data exists.
				return voicePrefix + voice.ToString() + "_" + GetRandomNumber(voiceID, voice);
			}
		}

		public static bool StaticPlay(Voice voice, PlayerGender gender, int faceStyle, int career, int weapon = 0, int param = 0, float delay = 0f, bool isStoppable = false)
		{
			string voiceEventName = GetVoiceEventName(voice, gender, faceStyle, career, weapon, param);
			return StaticPlay(voiceEventName, delay, isStoppable);
		}

		public static bool StaticPlay(string voiceEventName, float delay = 0f, bool isStoppable = false)
		{
			// Stops the previous stoppable event first; events played with isStoppable false are
			// not recorded, so later calls cannot stop them this way.
			AudioPrefabController.Instance.StopAudio(_lastPlay);
			AudioPrefabController.Instance.PlayAudio(voiceEventName, AudioPrefabController.AudioType.Voice, false);
			if (isStoppable)
			{
				_lastPlay = voiceEventName;
			}
			return true;
		}

		public bool Play(Voice voice, int param = 0, float delay = 0f, bool forcePlay = false)
		{
			if (!base.enabled)
			{
				return false;
			}
			// forcePlay skips both the cooldown checks and the special checks, but not the enabled
			// check above.
			if (!forcePlay)
			{
				if (!CheckPlayable(voice))
				{
					return false;
				}
				if (!SpecialCheck(voice))
				{
					return false;
				}
			}
			// A delayed play runs in a coroutine that Stop cancels, so a later immediate Play or
			// Stop call drops the pending one.
			if (delay > 0f)
			{
				StartCoroutine(DelayPlaying(voice, param, delay));
			}
			else
			{
				Stop();
				StartPlaying(voice, param);
			}
			return true;
		}

		public bool PlayEmotion(int emotionID)
		{
			return Play(GetEmotionVoice(emotionID));
		}

		public bool PlaySkillVoice(int skillID, int comboCounter)
		{
			return Play(GetSkillVoice(skillID), comboCounter, GetSkillDelay(skillID));
		}

		/// <summary>
		/// Clears the current state and, through StopAllCoroutines, also cancels any pending
		/// delayed play.
		/// </summary>
		public void Stop()
		{
			AudioPrefabController.Instance.StopAudio(CurrentPlay, 0f, base.gameObject);
			_currentPlay = string.Empty;
			_currentVoice = Voice.None;
			_currentPriority = Priority.None;
			StopAllCoroutines();
		}

		public string GetEventName(Voice voice, int param = 0)
		{
			return GetVoiceEventName(voice, _voiceID, _career, _weapon, param);
		}

		private static Voice GetEmotionVoice(int emotionID)
		{
			EMotion eMotion = BaseData<int, EMotion>.Data[emotionID];
			return (Voice)eMotion.VoiceType;
		}

		private static Voice GetSkillVoice(int skillID)
		{
			// An unknown skill yields Voice.None and, below, no delay.
			if (BaseData<int, SkillMainData>.Data.ContainsKey(skillID))
			{
				SkillMainData skillMainData = BaseData<int, SkillMainData>.Data[skillID];
				return (Voice)skillMainData.VoiceType;
			}
			return Voice.None;
		}

		private static float GetSkillDelay(int skillID)
		{
			if (BaseData<int, SkillMainData>.Data.ContainsKey(skillID))
			{
				SkillMainData skillMainData = BaseData<int, SkillMainData>.Data[skillID];
				return skillMainData.VoiceDelay;
			}
			return 0f;
		}

		/// <summary>
		/// Dmg_Less, Stun and the six emotion voices are Low; everything else, including None, is
		/// High.
		/// </summary>
		private static Priority GetPriority(Voice voice)
		{
			switch (voice)
			{
			case Voice.Dmg_Less:
			case Voice.Stun:
			case Voice.Emotion_01:
			case Voice.Emotion_02:
			case Voice.Emotion_03:
			case Voice.Emotion_04:
			case Voice.Emotion_05:
			case Voice.Emotion_06:
				return Priority.Low;
			default:
				return Priority.High;
			}
		}

		private static float GetCDTime(Voice voice, string voiceEventName)
		{
			// Emotion cooldowns last as long as the clip when AudioPrefabController reports a
			// positive length; otherwise, and for every other voice, they last 3 seconds.
			float lengthByEventName = AudioPrefabController.Instance.GetLengthByEventName(voiceEventName);
			switch (voice)
			{
			case Voice.Emotion_01:
			case Voice.Emotion_02:
			case Voice.Emotion_03:
			case Voice.Emotion_04:
			case Voice.Emotion_05:
			case Voice.Emotion_06:
				if (lengthByEventName > 0f)
				{
					return lengthByEventName;
				}
				return ConstCDTime;
			default:
				return ConstCDTime;
			}
		}

		private static string GetGenderString(PlayerGender gender)
		{
			if (gender != 0)
			{
				return "Male_";
			}
			return "Female_";
		}

		private static string GetRandomNumber(int voiceID, Voice voice)
		{
			if (BaseData<int, VoiceData>.Data.ContainsKey(voiceID))
			{
				VoiceData voiceData = BaseData<int, VoiceData>.Data[voiceID];
				// SerialRangeList is indexed by the voice's enum value and gives how many numbered
				// variants exist.
				int serialCount = voiceData.SerialRangeList[(int)voice];
				if (serialCount >= 1)
				{
					int serial = UnityEngine.Random.Range(1, serialCount + 1);
					// If both recorded picks already equal this serial, a different one is drawn;
					// with 3 variants and a pick of 2, ReRandom returns 1 or 3.
					if (serialCount >= 2 && IsAlreadyTwice(voiceID, voice, serial))
					{
						serial = ReRandom(serialCount + 1, serial);
					}
					RecordRandomResult(voiceID, voice, serial);
					return serial.ToString().PadLeft(2, '0');
				}
			}
			return "0";
		}

		private static string GetVoicePrefix(int voiceID)
		{
			// The hundreds digit picks the speaker kind and the rest becomes a two-digit number:
			// 103 gives AO_Male_03_, 215 gives AO_Female_15_, 312 gives AO_NPC_12_.
			int kind = voiceID / 100;
			string number = (voiceID % 100).ToString().PadLeft(2, '0');
			string prefix = string.Empty;
			switch (kind)
			{
			case 1:
				prefix = "Male_";
				break;
			case 2:
				prefix = "Female_";
				break;
			case 3:
				prefix = "NPC_";
				break;
			case 4:
				prefix = "Staff_";
				break;
			default:
				prefix = "NotFound";
				break;
			}
			return $"{"AO_"}{prefix}{number}_";
		}

		private static bool IsAlreadyTwice(int voiceID, Voice voiceType, int randomResult)
		{
			if (!_totalRandomResultRecords.ContainsKey(voiceID))
			{
				return false;
			}
			if (!_totalRandomResultRecords[voiceID].ContainsKey(voiceType))
			{
				return false;
			}
			Queue<int> queue = _totalRandomResultRecords[voiceID][voiceType];
			int matches = 0;
			using (Queue<int>.Enumerator enumerator = queue.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current == randomResult)
					{
						matches++;
					}
				}
			}
			// The queue holds at most two entries, so true means the last two picks were both this
			// serial.
			return matches == 2;
		}

		private static int ReRandom(int max, int originResult)
		{
			// Draws from 1 to max-2 and shifts values at or above the original up by one, which
			// covers 1..max-1 without the original; with max 4 and original 2, a draw of 1 stays 1
			// and a draw of 2 becomes 3.
			int result = UnityEngine.Random.Range(1, max - 1);
			if (result >= originResult)
			{
				result++;
			}
			return result;
		}

		private static void RecordRandomResult(int voiceID, Voice voiceType, int randomResult)
		{
			if (!_totalRandomResultRecords.ContainsKey(voiceID))
			{
				_totalRandomResultRecords.Add(voiceID, new Dictionary<Voice, Queue<int>>());
			}
			if (!_totalRandomResultRecords[voiceID].ContainsKey(voiceType))
			{
				_totalRandomResultRecords[voiceID].Add(voiceType, new Queue<int>());
			}
			Queue<int> queue = _totalRandomResultRecords[voiceID][voiceType];
			queue.Enqueue(randomResult);
			// Keeps only the two most recent picks.
			if (queue.Count > 2)
			{
				queue.Dequeue();
			}
		}

		private bool IsCoolingDown(Voice voice)
		{
			if (_cdtimeDic.ContainsKey(voice))
			{
				return _cdtimeDic[voice] > 0f;
			}
			return false;
		}

		private bool CheckPlayable(Voice voice)
		{
			Priority priority = GetPriority(voice);
			// High-priority voices ignore their own cooldown; Low ones play only when not cooling
			// down.
			if (CheckPriority(priority))
			{
				return true;
			}
			return !IsCoolingDown(voice);
		}

		private bool SpecialCheck(Voice voice)
		{
			// A dead main player stays silent; objects without MainPlayerInfoComponent skip this
			// check.
			MainPlayerInfoComponent mainPlayerComp = GetComponent<MainPlayerInfoComponent>();
			if (mainPlayerComp && !mainPlayerComp.IsAlive())
			{
				return false;
			}
			if (IsGlobalCD())
			{
				return false;
			}
			switch (voice)
			{
			case Voice.Weapon:
				// Weapon voices play only in the Classroom scene while the intro camera controller
				// reports its main camera active.
				if (Singleton<SceneManager>.Instance.CurrentSceneType != SceneType.Classroom)
				{
					return false;
				}
				return IntroCameraController.Instance.IsMainCameraActive;
			case Voice.Cast:
				return true;
			default:
				if (voice >= Voice.Skill_1 && voice <= Voice.Skill_8)
				{
					return true;
				}
				return true;
			}
		}

		private bool CheckPriority(Priority priority)
		{
			if (priority == Priority.High)
			{
				return true;
			}
			return false;
		}

		private IEnumerator DelayPlaying(Voice voice, int param = 0, float delay = 0f)
		{
			yield return new WaitForSeconds(delay);
			Stop();
			StartPlaying(voice, param);
		}

		private void StartPlaying(Voice voice, int param = 0)
		{
			string eventName = GetEventName(voice, param);
			AudioPrefabController.Instance.PlayAudio(eventName, base.gameObject, AudioPrefabController.AudioType.Voice, false);
			_currentVoice = voice;
			_currentPlay = eventName;
			_currentPriority = GetPriority(voice);
			// Every started voice starts the group cooldown; only Low voices also start a
			// per-voice cooldown.
			StartGlobalCD();
			if (_currentPriority == Priority.Low)
			{
				StartCD(voice, GetCDTime(voice, eventName));
			}
		}

		private void StartCD(Voice voice, float cdtime)
		{
			// A second start does not refresh an existing cooldown.
			if (!_cdtimeDic.ContainsKey(voice))
			{
				_cdtimeDic.Add(voice, cdtime);
				_keyList.Add(voice);
			}
		}

		private bool InitByPlayerInfo()
		{
			_master = GetComponent<PlayerInfoComponent>();
			if (_master && _master.Info is PlayerInfo)
			{
				_masterInfo = _master.Info;
				PlayerInfo playerInfo = _masterInfo as PlayerInfo;
				if (_master is MainPlayerInfoComponent)
				{
					_group = RelationType.Player;
				}
				else
				{
					_group = RelationType.NPC;
				}
				// Same ID scheme as GetVoiceEventName, but the face style is taken modulo 100
				// first: face 102 gives 103 for a male.
				int genderBase = (playerInfo.PlayerGender != 0) ? 100 : 200;
				int faceNumber = playerInfo.PlayerFaceStyle % 100 + 1;
				_voiceID = genderBase + faceNumber;
				_career = playerInfo.PlayerClass;
				_weapon = WeaponUtility.GetWeaponIndex(playerInfo.PlayerWeapon);
				return true;
			}
			return false;
		}

		private void InitMobInfo()
		{
			MobInfoComponent mobInfoComp = GetComponent<MobInfoComponent>();
			if (mobInfoComp && mobInfoComp.Info is MobInfo)
			{
				MobInfo mobInfo = mobInfoComp.Info as MobInfo;
				// Mobs take their group from the faction in MobMainData, which decides which
				// global cooldown they share.
				_group = (RelationType)BaseData<int, MobMainData>.Data[mobInfo.MobID].Faction;
			}
		}

		private bool IsGlobalCD()
		{
			return VoiceGlobalCDManager.Instance.IsGlobalCD(_group);
		}

		private void StartGlobalCD()
		{
			VoiceGlobalCDManager.Instance.StartGlobalCD(_group);
		}

		private void Awake()
		{
			int result = -1;
			// The first eight characters of the object name are parsed as an NPC voice key; a
			// match enables the component with the table's voice ID.
			int.TryParse(base.name.Substring(0, 8), out result);
			if (BaseData<int, NPCVoiceData>.Data.ContainsKey(result))
			{
				_voiceID = BaseData<int, NPCVoiceData>.Data[result].VoiceID;
				base.enabled = true;
				InitMobInfo();
			}
			else
			{
				// Without a table match, the component runs only if player info is present.
				base.enabled = InitByPlayerInfo();
			}
		}

		private void Update()
		{
			if (_cdtimeDic.Count <= 0)
			{
				return;
			}
			// Expired keys are gathered first and removed after the loop, because removing from
			// _keyList while enumerating it would throw.
			foreach (Voice key in _keyList)
			{
				_cdtimeDic[key] -= Time.deltaTime;
				if (_cdtimeDic[key] < 0f)
				{
					_removeList.Add(key);
				}
			}
			if (_removeList.Count <= 0)
			{
				return;
			}
			foreach (Voice remove in _removeList)
			{
				_cdtimeDic.Remove(remove);
				_keyList.Remove(remove);
			}
			_removeList.Clear();
		}
	}
}
