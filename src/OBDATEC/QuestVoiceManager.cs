/*
 * Sequences quest-start and quest-clear voices across the registered main player, team players and
 * NPCs. RegisterVoiceCtrl sorts VoiceControllers into those lists. PlayMissionStart either plays a
 * mission-specific voice on the main player, or builds a queue and has a coroutine play
 * MissionStart for each controller in turn, waiting for each voice's length. Controllers
 * registered after that sequence begins are appended to the running queue or played at once.
 * PlayMissionClear plays a specific clear voice or one random MissionEnd line, and Clear resets
 * the state between missions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.WB;
using OBDATEC.Common;

namespace OBDATEC
{
    public class QuestVoiceManager : MonoBehaviour
    {
        private class VoiceTask
        {
            public int ActorID = 0;
            public float VoiceLength = DefaultLength;
            public VoiceTask() {}
            public VoiceTask(int actorID)
            {
                ActorID = actorID;
            }

            public void SetLength(float length)
            {
                VoiceLength = length;
            }
        }

        /// <summary>
        /// Seconds to wait for a line until its real length arrives.
        /// </summary>
        const float DefaultLength = 3;

        private static QuestVoiceManager _instance;

        /// <summary>
        /// Cached at start so PlayMissionClear looks up the same mission, whatever the UI shows by
        /// then.
        /// </summary>
        private int _missionElementIDCache;

        private VoiceController _mainPlayer;
        private List<VoiceController> _teamPlayers = new List<VoiceController>();
        private List<VoiceController> _npcList = new List<VoiceController>();

        private List<VoiceController> _playingQueue = new List<VoiceController>();
        private bool _isPlaying;

        /// <summary>
        /// Reset to DefaultLength before each length request; SetVoiceLength writes only while it
        /// still holds that value, so the first reported length wins.
        /// </summary>
        private float _curVoiceLength = DefaultLength;

        // Flag whether the play start voice first
        private bool _isStartPlayed = false;
        
        public static QuestVoiceManager Instance
        {
            get
            {
                // Unity's bool conversion treats a destroyed instance as missing, so a fresh
                // object is created. Unlike the preloader's object, it is not kept across scene
                // loads.
                if (!_instance)
                {
                    GameObject qvmObj = new GameObject(typeof(QuestVoiceManager).ToString());
                    _instance = qvmObj.AddComponent<QuestVoiceManager>();
                }
                return _instance;
            }
        }

        public void PlayMissionStart()
        {
            _missionElementIDCache = UIMissionInformation.Instance.MissionElementID;
            if (BaseData<int, MissionElement>.Data.ContainsKey(_missionElementIDCache))
            {
                string forceVoice = BaseData<int, MissionElement>.Data[_missionElementIDCache].QuestStartVoice;
                // "0" means no override, and the normal queued sequence runs instead.
                if (!forceVoice.Equals("0"))
                {
                    AudioPrefabController.Instance.PlayAudio(forceVoice, MainPlayerInfoComponent.Current.gameObject, AudioPrefabController.AudioType.Voice);
                    return;
                }
            }

            // Set only on the queued path, so controllers registered after an override voice do
            // not play.
            _isStartPlayed = true;
            SequentialPlay(VoiceController.Voice.MissionStart);
        }

        public void PlayMissionClear()
        {
            if (BaseData<int, MissionElement>.Data.ContainsKey(_missionElementIDCache))
            {
                MissionElement missionData = BaseData<int, MissionElement>.Data[_missionElementIDCache];
                string forceVoice = missionData.QuestClearVoice;
                if (!forceVoice.Equals("0"))
                {
                    AudioPrefabController.Instance.PlayAudio(forceVoice, MainPlayerInfoComponent.Current.gameObject, AudioPrefabController.AudioType.Voice);
                    return;
                }
            }

            GeneratePlayingQueue(true);
            PlayRandomFromQueue(VoiceController.Voice.MissionEnd);
        }

        public void Init()
        {
        
        }

        public void Clear()
        {
            _mainPlayer = null;
            _teamPlayers.Clear();
            _npcList.Clear();
            _playingQueue.Clear();

            _missionElementIDCache = 0;
            _isStartPlayed = false;
        }

        public void RegisterVoiceCtrl(VoiceController voiceCtrl, RelationType relation)
        {
            if (!voiceCtrl)
                return;

            switch (relation)
            {
                case RelationType.Player:
                    // The main player is held alone and replaced when registered again; other
                    // players and NPCs are de-duplicated.
                    if (IsMainPlayer(voiceCtrl.gameObject))
                        _mainPlayer = voiceCtrl;
                    else
                    {
                        if (_teamPlayers.Contains(voiceCtrl))
                            return;
                        _teamPlayers.Add(voiceCtrl);
                    }
                    break;
                case RelationType.NPC:
                    if (_npcList.Contains(voiceCtrl))
                        return;
                    _npcList.Add(voiceCtrl);
                    break;
                default:
                    return;
            }

            // During a running sequence the new controller joins _playingQueue; the coroutine's
            // loop re-reads Count on each pass, so it still gets played.
            if (_isStartPlayed)
            {
                if (_isPlaying)
                    _playingQueue.Add(voiceCtrl);
                else
                    voiceCtrl.Play(VoiceController.Voice.MissionStart, 0, 0, true);
            }
        }

        private static bool IsMainPlayer(GameObject obj)
        {
            return MainPlayerInfoComponent.Current.gameObject == obj;
        }

        private bool SkipMainPlayerVoice()
        {
            // Example: a solo player with 2 NPCs and no team leaves the main player out of the
            // start queue.
            return (_teamPlayers.Count == 0 && _npcList.Count != 0);
        }

        private void SequentialPlay(VoiceController.Voice voice)
        {
            if (_isPlaying)
                 return;

            _isPlaying = true;

            GeneratePlayingQueue();

            StartCoroutine(PlayFromQueue(voice));
        }

        private void GeneratePlayingQueue(bool addAll = false)
        {
            _playingQueue.Clear();

            // addAll is true for mission clear, so the main player can always be picked at random
            // there.
            if (_mainPlayer && (addAll || !SkipMainPlayerVoice()))
                _playingQueue.Add(_mainPlayer);
            _playingQueue.AddRange(_teamPlayers);
            _playingQueue.AddRange(_npcList);
        }

        private IEnumerator PlayFromQueue(VoiceController.Voice voice)
        {
            // Waits one second before the first line.
            yield return new WaitForSeconds(1);

            for (int i = 0; i < _playingQueue.Count; ++i)
            {
                VoiceController ctrl = _playingQueue[i];
                if (ctrl && ctrl.enabled)
                {
                    // Both cooldown values are zeroed before every line in the sequence.
                    VoiceGlobalCDManager.Instance.EnemyCD = 0.0f;
                    VoiceGlobalCDManager.Instance.FriendCD = 0.0f;

                    string eventName = ctrl.GetEventName(voice, 0);

                    _curVoiceLength = DefaultLength;
                    AudioPrefabController.Instance.GetLengthByEventNameAsync(gameObject, eventName, AudioPrefabController.AudioType.Voice, SetVoiceLength);

                    // The serial is the final character of the event name; a name ending in '3'
                    // gives serial 3.
                    int serial = int.Parse(eventName.Substring(eventName.Length - 1));

                    ctrl.Play(voice, serial, 0, true);
                    float start = Time.timeSinceLevelLoad;

                    // Waits in 0.1 s steps, so a length that arrives asynchronously during the
                    // wait still sets when the wait ends.
                    while ((Time.timeSinceLevelLoad - start) < _curVoiceLength)
                        yield return new WaitForSeconds(0.1f);

                }
                else
                {
                    Debug.LogError("[QuestVoiceManager.PlayFromQueue] Unable to play voice : .", gameObject);
                }
                
            }

            // Cleared so that a later SequentialPlay can start a new run.
            _isPlaying = false;

            //Clear Manager After MissionEnd
            if (voice == VoiceController.Voice.MissionEnd)
            {
                Clear();
            }

            yield return null;
        }

        /// <summary>
        /// Picks a random controller; if it is gone or Play returns false, it is removed and
        /// another is tried, until one plays or the queue is empty. Example: with 3 controllers, a
        /// failed pick leaves 2 to choose from.
        /// </summary>
        private void PlayRandomFromQueue(VoiceController.Voice voice)
        {
            if (_playingQueue.Count == 0)
                return;

            int index = Random.Range(0, _playingQueue.Count);
            VoiceController ctrl = _playingQueue[index];
            if (!ctrl || !ctrl.Play(voice))
            {
                _playingQueue.RemoveAt(index);
                if (_playingQueue.Count != 0)
                    PlayRandomFromQueue(voice);
            }
        }

        private void SetVoiceLength(float length)
        {
            if(_curVoiceLength == DefaultLength)
                _curVoiceLength = length;
        }
    }
}
