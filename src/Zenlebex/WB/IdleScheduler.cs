/*
 * Plays idle animations on registered EmotionControllers one at a time, in a shuffled order.
 * Registering or deregistering rebuilds the shuffled queue and restarts the countdown. Update
 * calls PlayIdle on the next NPC each time the countdown runs out, then draws a new interval;
 * after the last NPC in the queue it reshuffles and adds the group pause. The component stays
 * enabled only while at least one NPC is registered.
 */
using System.Collections.Generic;
using OBDATEC.Common;
using UnityEngine;

namespace Zenlebex.WB {
    public class IdleScheduler : MonoBehaviour {
        private static IdleScheduler _instance;
        public static IdleScheduler Instance {
            get {
                if (!_instance) {
                    Debug.LogWarning("IdleScheduler instance not found. Create new one.");
                    var managerObject = new GameObject("IdleScheduler");
                    _instance = managerObject.AddComponent<IdleScheduler>();
                }
                return _instance;
            }
        }

        private int _currentIndex;
        private float _countDown = 0;

        /// <summary>
        /// Defaults, in seconds, for the per-NPC wait range and for the extra pause between rounds;
        /// Awake replaces them from the IdlePriod constant when it exists.
        /// </summary>
        private float _randomMin = 15;
        private float _randomMax = 20;
        private float _groupInterval = 10;

        private HashSet<EmotionController> _registerNpc = new HashSet<EmotionController>();
        private List<EmotionController> _playingQueue = new List<EmotionController>();

        public void RegisterIdleNpc(EmotionController npc) {
            if (!_registerNpc.Contains(npc)) {
                _registerNpc.Add(npc);
                // Re-enabling here lets Update run again after the set had emptied.
                enabled = true;
            }
            ShuffleNumbers();
        }

        public void DeregisterIdleNpc(EmotionController npc) {
            if (_registerNpc.Contains(npc)) {
                _registerNpc.Remove(npc);
                if (_registerNpc.Count == 0) {
                    enabled = false;
                }
            }
            ShuffleNumbers();
        }

        private void ShuffleNumbers() {
            _currentIndex = 0;

            _playingQueue.Clear();
            _playingQueue.AddRange(_registerNpc);

            var c = _playingQueue.Count;
            // Fisher-Yates shuffle: walking back from the end, each slot swaps with a random slot
            // at or before it, since integer Range excludes its upper bound.
            while (c > 1) {
                c--;
                var r = Random.Range(0, c + 1);
                var n = _playingQueue[r];
                _playingQueue[r] = _playingQueue[c];
                _playingQueue[c] = n;
            }

            _countDown = GenInterval();
        }

        private float GenInterval() {
            return Random.Range(_randomMin, _randomMax);
        }

        bool IsEndOfQueue() {
            return _currentIndex >= _playingQueue.Count;
        }

        void Awake() {
            if (_instance != null) {
                Debug.LogError("Multiple IdleScheduler instance exists!");
            }

            if (BaseData<string, Constant>.Data.ContainsKey("IdlePriod"))
            {
                var data = BaseData<string, Constant>.Data["IdlePriod"];
                _randomMin = data.Value01;
                _randomMax = data.Value02;
                _groupInterval = data.Value03;
            }

            // The newest instance is stored even when the error above was logged.
            _instance = this;
        }

        void Start() {
            enabled = _registerNpc.Count > 0;
        }

        void Update() {
            _countDown -= Time.deltaTime;
            if (_countDown < 0) {
                _playingQueue[_currentIndex++].PlayIdle();
                _countDown = GenInterval();
                if (IsEndOfQueue()) {
                    ShuffleNumbers();
                    // With the defaults, the gap after a round's last NPC is 15 to 20 s plus 10 s,
                    // so 25 to 30 s.
                    _countDown += _groupInterval;
                }
            }
        }
    }
}
