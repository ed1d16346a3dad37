/*
 * Plays a named sound a set number of times, starting after an initial delay and spaced by a fixed
 * interval. With the defaults, it plays five times, at 0.7, 1.7, 2.7, 3.7 and 4.7 seconds after
 * Start. A total of zero or less plays nothing.
 */
using UnityEngine;
using System.Collections;

namespace OBDATEC
{
    public class PartyReadyController : MonoBehaviour
    {
        private int _replayTime = 0;

        [SerializeField]
        private int _totalReplayTime = 5;
        [SerializeField]
        private float _startWaitSecond = 0.7F;
        [SerializeField]
        private float _spaceSecond = 1F;
        [SerializeField]
        private string _soundName = string.Empty;

        void Start()
        {
            _replayTime = 0;

            StartCoroutine(PlayEverySecond());
        }

        IEnumerator PlayEverySecond()
        {
            yield return new WaitForSeconds(_startWaitSecond);

            while (_replayTime < _totalReplayTime)
            {
                AudioPrefabController.Instance.PlayAudio(_soundName, AudioPrefabController.AudioType.Sound, false);
                _replayTime++;
                yield return new WaitForSeconds(_spaceSecond);
            }
        }
    }
}
